/*
 * Tests of OptionPage and the saves behind it. One test backs the player up through the option
 * dialogs, spoils a value, loads the backup and checks that it restores both values. One test
 * steps the language. One test saves, starts again and reloads.
 */
using UnityEngine;
using Xunit;

// OptionPage (OptionUI) and the saves it rests on: MPlayerPrefab's key list, the server backup, the language.
public class OptionSaveTests
{
    // A dialog answers only after its fade-in and lock-out time.
    static void Answer(string button)
    {
        Game.Frames(100);
        Assert.True(Game.Click(button));
    }

    [Fact]
    public void BackupSavedAndLoadedThroughOptionsRestoresThePlayer()
    {
        // The backup path runs only under these settings, which are restored in finally.
        EngineHost.Platform = RuntimePlatform.Android;
        CommonData.pcMode = false;
        try
        {
            Game.Start("OptionPage");
            ((IGooglePlayGame)IGameCenter.Instance).StartAuthorize();   // signs in as LogoPage does
            // Both logins come before the values are set and the backup is taken.
            MPlayerPrefab.Login();
            K1DBRequest.Login();
            MPlayerPrefab.SetInt("PC_Lv", 20);
            MPlayerPrefab.SetInt("PC_Silver", 5000);
            Game.Frames(2);
            // Backup opens a chain of dialogs; each Answer waits before its tap.
            Game.Click("Backup");
            Answer("Backup");
            Answer("Save");
            Answer("Confirm");
            Answer("OK");

            // Silver is spoiled after the backup, so the load must bring back 5000; the load ends
            // by returning to LogoPage.
            MPlayerPrefab.SetInt("PC_Silver", 10);
            Game.Frames(40);                            // the closing dialog fades out
            Game.Click("Backup");
            Answer("Backup");
            Answer("Load");
            Answer("Confirm");
            Game.Frames(40);
            Assert.Equal("LogoPage", Application.loadedLevelName);
            Assert.Equal(5000, MPlayerPrefab.GetInt("PC_Silver"));
            Assert.Equal(20, MPlayerPrefab.GetInt("PC_Lv"));
        }
        finally
        {
            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            CommonData.pcMode = true;
        }
    }

    [Fact]
    public void LanguageStepChangesTheTexts()
    {
        Game.Start("OptionPage");
        Game.Frames(2);
        // The language button's label is content 20010; stepping the language changes that same
        // content to a new string, which must then be drawn.
        string before = CommonData.UIContent(20010);
        Assert.True(Game.Click(before));
        try
        {
            Assert.Equal("TW", MPlayerPrefab.GetString("Language"));
            Assert.NotEqual(before, CommonData.UIContent(20010));
            Assert.NotNull(GUI.Host_FindDrawn(CommonData.UIContent(20010)));
        }
        finally
        {
            // The language is restored even if an assertion fails.
            MutiLanguage.SetCurLanguage("ENG");
        }
    }

    [Fact]
    public void SavesSurviveANewStartOnTheSameFile()
    {
        Game.Start(null);
        Assert.True(CommonData.ReadyToUse);
        CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        pc.LoadData();
        Game.Frames(1);
        // The level is set through the command line, not the player object.
        CommandLine.Execute("level 9");
        pc.m_pItemBag.AddItem(10101, 3);
        int count = pc.m_pItemBag.GetItem(10101).m_iCount;
        MPlayerPrefab.SetInt("Level_1_Wave", 14);
        pc.SaveData();
        MPlayerPrefab.SetInt("Level_1_Wave", 15);     // after the last save: lost

        // The new start followed by Init reads the keys back from the file; only what SaveData
        // wrote survives, hence wave 14.
        Game.Start(null, true);
        MPlayerPrefab.Init();
        CMainPlayer again = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        again.LoadData();
        Assert.Equal(9, again.LV);
        Assert.Equal(count, again.m_pItemBag.GetItem(10101).m_iCount);
        Assert.Equal(14, MPlayerPrefab.GetInt("Level_1_Wave"));
    }
}
