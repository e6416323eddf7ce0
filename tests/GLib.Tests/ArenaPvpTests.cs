using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The arena (ArenaPage + ArenaShowcase) and the asynchronous PvP (PvpPage) against the game-server stand-in.
public class ArenaPvpTests
{
    // An arena page with the player's level and silver set, its opening prompt closed, difficulty 2 chosen.
    static CMainPlayer OpenArena(int level, int silver)
    {
        Game.Start(null);
        MPlayerPrefab.DeleteAll();  // the profile in memory too
        Game.Start("ArenaPage_01", true);
        Game.Frames(2);
        CMainPlayer pc = GameObject.Find("TheMain").GetComponent<ArenaPage>().m_PC;
        pc.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_LEVEL] = level;
        pc.AddGameMoney(silver);
        Game.Frames(150);
        Program.Click("512 400");   // the prompt closes after its lock-out time
        Game.Frames(30);
        Program.Click("452 289");   // right arrow: difficulty 2 (fee 1000, level 6, reward 120%)
        Game.Frames(5);
        return pc;
    }

    [Fact]
    public void EnteringAnArenaTakesItsFeeOnceAndSetsTheLevelKeys()
    {
        OpenArena(10, 3000);
        Program.Click("250 620");   // the entry button
        Game.Frames(10);

        Assert.Equal("LoadingPage", Application.loadedLevelName);
        Assert.Equal(2000, MPlayerPrefab.GetInt("PC_Silver"));
        Assert.Equal(10001, MPlayerPrefab.GetInt("Selected_Level"));
        Assert.Equal(2, MPlayerPrefab.GetInt("Selected_Difficulty"));
        Assert.Equal(120f, MPlayerPrefab.GetFloat("Arena_Bonus"));   // in percent, as ExitGame reads it
        Assert.Equal("ZenFighting", MPlayerPrefab.GetString("NextLoadingPage"));
    }

    [Fact]
    public void ArenaRefusesAPlayerBelowItsLevelOrShortOfSilver()
    {
        CMainPlayer pc = OpenArena(5, 999);
        Program.Click("250 620");
        Game.Frames(5);
        pc.m_Attr[(int)emCharacterAttr.CHARACTER_ATTR_LEVEL] = 10;
        Program.Click("250 620");
        Game.Frames(5);

        Assert.Equal("ArenaPage_01", Application.loadedLevelName);
        Assert.Equal(999, pc.Silver);
        Assert.Equal(0, MPlayerPrefab.GetInt("Selected_Level"));
    }

    // PvpPage for a player named before, with one rival on the server; the lists are fetched.
    static void OpenPvp(int freeChallenges)
    {
        Game.Start(null);
        Assert.True(CommonData.ReadyToUse);
        MPlayerPrefab.DeleteAll();
        MPlayerPrefab.SetString("PvP_Name", "Tristan");
        MPlayerPrefab.Save();
        Game.Server.PvpPlayers.Clear();
        Game.Server.PvpPlayers["rival"] = new GameServerStandIn.GameServer.PvpPlayer { Id = "rival", Name = "Gawain", Level = 20, Kills = 50, Wave = 25 };
        Game.Server.PvpFreeChallenges = freeChallenges;
        K1DBRequest.IsPvpDataDirty = true;   // as at start-up: the page sends the player before it asks for it
        Game.Start("PvpPage", true);
        Game.Frames(150);           // the page waits three seconds on the player before it asks for the lists
    }

    // Daily tab, the rival's row, the challenge button and the dialogs' Yes (each after its lock-out time).
    static void Challenge(int dialogs)
    {
        Program.Click("243 55");
        Game.Frames(30);
        Program.Click("243 368");
        Game.Frames(30);
        Program.Click("248 638");
        for (int i = 0; i < dialogs; i++)
        {
            Game.Frames(90);
            Assert.True(Game.Click("Yes"));
        }
        Game.Frames(40);            // a dialog answers when it has faded out
    }

    [Fact]
    public void PvpChallengePastTheFreeOnesTakes50DiamondsAndIsRefusedWhenShort()
    {
        try
        {
            OpenPvp(0);
            Challenge(2);
            Assert.Equal("PvpPage", Application.loadedLevelName);
            Assert.Equal(0, MPlayerPrefab.GetInt("PC_Money"));

            PvpPage.Instance.mainPC.AddDiamond(120);
            Challenge(2);
            Assert.Equal("LoadingPage", Application.loadedLevelName);
            Assert.Equal(70, MPlayerPrefab.GetInt("PC_Money"));
            Assert.Equal(10003, MPlayerPrefab.GetInt("Selected_Level"));
            Assert.Equal("rival", MPlayerPrefab.GetString("PvpEnemy_ID_5"));
        }
        finally
        {
            // the challenge set MainController.pvp (internal) for the fight that is not loaded here
            typeof(CommonData).Assembly.GetType("MainController").GetField("pvp").SetValue(null, false);
            Game.Server.PvpFreeChallenges = 10;
        }
    }

    // A level-35 player (the level PVPMenu opens at) fights the five rivals the challenge saved with auto-fight on; the fifth
    // bout ends the game with its result. Honor: 5 per rival's level per bout number (rival 20, 20, 20, the player's 1, 20).
    [Fact]
    public void PvpChallengePlaysItsFiveBoutsToTheResult()
    {
        OpenPvp(10);
        MPlayerPrefab.SetInt("PC_Lv", 35);
        Challenge(1);
        Game.Frames(150);
        Program.Play(new StringReader("key T"));
        for (int i = 0; i < 150 && !GUI.Host_Drawn.Any(d => d.Text == "PvP - bout 5"); i++)
        {
            if (Time.timeScale == 0f)
                Program.Click("512 400");   // a prompt waits for a tap
            Game.Frames(30);
        }

        Assert.Equal(5, MPlayerPrefab.GetInt("Record_PvP_Kill"));
        Game.Frames(300);
        Assert.Contains(GUI.Host_Drawn, d => d.Text == "Honor: 1120 ");
    }

    [Fact]
    public void PvpRewardIsPaidOnce()
    {
        OpenPvp(10);                // last of two in the daily rank: tier 10, 1000 silver
        Program.Click("248 638");
        Game.Frames(5);
        Assert.Equal(1000, MPlayerPrefab.GetInt("PC_Silver"));

        Game.Frames(120);
        Program.Click("512 400");   // closes the reward prompt
        Game.Frames(30);
        Program.Click("248 638");
        Game.Frames(5);
        Game.Start("PvpPage", true);    // a new visit: the server says the reward is taken
        Game.Frames(150);
        Program.Click("96 55");     // the rewards tab, scrolling to the player's tier
        Game.Frames(40);
        Assert.Contains(GUI.Host_Drawn, d => d.Text == "Top 100%");
        Program.Click("248 638");
        Game.Frames(5);
        Assert.Equal(1000, MPlayerPrefab.GetInt("PC_Silver"));
    }
}
