using Xunit;

// MiniJSON and JSONObject through the game's own users.
public class JsonTests
{
    [Fact]
    public void KeyListSavedAndReadBackKeepsEachKeysTypeAndValue()
    {
        Game.Start(null);
        MPlayerPrefab.CheckInit();
        MPlayerPrefab.SetInt("Level_1_Wave", 14);
        MPlayerPrefab.SetFloat("PlayTime", 12.5f);
        MPlayerPrefab.SetString("PC_Name", "Sir \"Quote\" ü");
        MPlayerPrefab.Save();
        string keylist = MPlayerPrefab.GetKeyList();

        MPlayerPrefab.SetInt("Level_1_Wave", 1);
        MPlayerPrefab.SetString("PC_Name", "other");
        MPlayerPrefab.LoadGame(keylist);

        Assert.Equal(14, MPlayerPrefab.GetInt("Level_1_Wave"));
        Assert.Equal(12.5f, MPlayerPrefab.GetFloat("PlayTime"));
        Assert.Equal("Sir \"Quote\" ü", MPlayerPrefab.GetString("PC_Name"));
        Assert.Equal(keylist, MPlayerPrefab.GetKeyList());
    }

    [Fact]
    public void TextureSizesComeFromTextureInfo()
    {
        Game.Start(null);
        Assert.Equal(1024, Texture2DExt.WidthOrg("Common/k14_p2"));
        Assert.Equal(768, Texture2DExt.HeightOrg("Common/k14_p2"));
        Assert.Equal(0, Texture2DExt.WidthOrg("Common/not_listed"));
    }
}
