/*
 * Writes save data straight into PlayerPrefs in the shapes MPlayerPrefab.Init reads, runs Init,
 * and then checks the values through MPlayerPrefab and CMainPlayer.
 */
using UnityEngine;
using Xunit;

// MPlayerPrefab's one-time move of the old per-key saves ("<account>_<key>") into its key list, and the account a stored player gets.
public class SaveTests
{
    [Fact]
    public void OldSavesMoveToTheKeysTheGameReads()
    {
        Game.Start(null);
        Assert.True(CommonData.ReadyToUse);
        PlayerPrefs.SetString("Unique_KeyList", "[{},{},{}]");  // no KeyListVersion yet: the old format
        PlayerPrefs.SetString("0_PC_Name", "Player");
        PlayerPrefs.SetInt("0_PC_Lv", 5);
        PlayerPrefs.SetInt("0_Level_1_Wave", 12);
        PlayerPrefs.SetInt("0_PC_Equip3", 30004);
        PlayerPrefs.SetInt("0_Perfect_Count", 4);
        // The key list has no KeyListVersion, so Init copies each 0_ key to its plain name and
        // stamps version 1.
        MPlayerPrefab.Init();

        Assert.Equal(12, MPlayerPrefab.GetInt("Level_1_Wave"));
        Assert.Equal(4, MPlayerPrefab.GetInt("Perfect_Count"));
        CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        pc.LoadData();
        Assert.Equal(30004, pc.m_iEquipID[3]);
        Assert.Equal(1, MPlayerPrefab.GetIntUnique("KeyListVersion"));
    }

    [Fact]
    public void AStoredPlayerWithNoAccountYetKeepsTheFirstAccountsProgress()
    {
        Game.Start(null);
        // Version 1 is already present, so no move runs, and p1 has no account entry yet.
        PlayerPrefs.SetString("Unique_KeyList", "[{\"KeyListVersion\":1},{},{\"CurrentPlayer\":\"p1\"}]");
        PlayerPrefs.SetString("0_KeyList", "[{\"PC_Lv\":5},{},{}]");
        MPlayerPrefab.Init();
        Assert.Equal(5, MPlayerPrefab.GetInt("PC_Lv"));

        MPlayerPrefab.SetStringUnique("CurrentPlayer", "p2");
        MPlayerPrefab.Save();
        MPlayerPrefab.Init();
        // After the save and a second Init, p2 reads as account 1 rather than the default -1.
        Assert.Equal(1, MPlayerPrefab.GetIntUnique("p2", -1));
    }
}
