/*
 * Drives purchase, the version check and achievements through the game's own scenes and calls,
 * then checks what reached the Android wrapper, the server's purchase log, saved prefs and the
 * drawn GUI. OpenFirstBankPack and Buy serve the purchase test: the first walks from LogoPage to
 * ShopPage's bank tab and returns the store page's player, and the second taps the open card's buy
 * spot. ServeVersion and CheckVersion pair up for the version tests: one serves a version text on
 * a free loopback port and points the game's URL at it, and the other asks VersionCheck and waits
 * for an answer or a dialog.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

// In-app purchase, sign-in and the version check: the game's code up to the outside services' stand-ins.
public class BillingServiceTests
{
    // The first bank pack's card on ShopPage (60 diamonds), reached as a player does on Android after the logo page set up the store.
    static CMainPlayer OpenFirstBankPack()
    {
        Game.Start("LogoPage");
        // Each frame count gives the scene time to reach the state the next tap expects.
        Game.Frames(100);
        CommonData.LoadScene("ShopPage");
        Game.Frames(70);
        Program.Click("512 700");           // closes the shop's welcome prompt
        Game.Frames(40);
        Program.Click("388 161");           // bank tab
        Game.Frames(20);
        Assert.True(Game.Click("$0.99"));
        Game.Frames(20);
        // The player is taken from the StorePage so the test watches the same CMainPlayer that the
        // purchase credits.
        return UnityEngine.Object.FindObjectOfType<StorePage>().m_PC;
    }

    static void Buy()
    {
        // Buy does not reopen the card, so a second call needs the card still on screen.
        Program.Click("300 600");
        Game.Frames(10);
    }

    [Fact]
    public void PackAnsweredUnpaidCreditsNothingAndPaidCreditsOnce()
    {
        // The Android platform with pcMode off sends the purchase through the Java wrapper, and
        // the finally block puts both back for later tests.
        EngineHost.Platform = RuntimePlatform.Android;
        CommonData.pcMode = false;
        try
        {
            CMainPlayer pc = OpenFirstBankPack();
            int money = pc.Money, logged = Game.Server.IapLog.Count;
            // Cleared so that the check below only sees calls made by this Buy.
            AndroidJavaObject.Host_Calls.Clear();
            Buy();
            Assert.Contains(AndroidJavaObject.Host_Calls, c => c.EndsWith(".iabWrapper.purchase(ak10101, 0, )"));
            // Without a paid answer, the money and the server's log stay where they were.
            Assert.Equal(money, pc.Money);
            Assert.Equal(logged, Game.Server.IapLog.Count);

            JavaServices.Host_AnswerPaid = () => true;
            Buy();                                  // the card stays open
            Game.Frames(30);
            // The first pack adds 60 to both the live player and the saved PC_Money key, and
            // exactly one log entry is added, whose field 1 names the store.
            Assert.Equal(money + 60, pc.Money);
            Assert.Equal(money + 60, MPlayerPrefab.GetInt("PC_Money"));
            Assert.Equal(logged + 1, Game.Server.IapLog.Count);
            Assert.Equal("GooglePlay", Game.Server.IapLog[logged][1]);
        }
        finally
        {
            JavaServices.Host_AnswerPaid = null;
            EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            CommonData.pcMode = true;
        }
    }

    // Serves one version text on 127.0.0.1 and points the game's version URL at it.
    static HttpListener ServeVersion(string version)
    {
        // Binding port 0 lets the OS pick a free port, and the probe is stopped at once so that
        // HttpListener can take the same number.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener http = new HttpListener();
        http.Prefixes.Add("http://127.0.0.1:" + port + "/");
        http.Start();
        // BeginGetContext is not called again, so only the first request gets this body.
        http.BeginGetContext(r =>
        {
            HttpListenerContext c = http.EndGetContext(r);
            byte[] body = Encoding.ASCII.GetBytes(version);
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }, null);
        CommonData.URLAndroidOnlineVersion = "http://127.0.0.1:" + port + "/version.txt";
        CommonData.CheckUpdate = true;
        return http;
    }

    static bool? CheckVersion(string online)
    {
        bool? answer = null;
        using (HttpListener http = ServeVersion(online))
        {
            try
            {
                Game.Start("Test");
                VersionCheck.Instance.CheckVersion(r => answer = r);
                // Polls for up to 100 frames and stops early once an answer arrives or the check
                // dialog shows; the 40 frames after that let the dialog finish drawing.
                for (int i = 0; i < 100 && answer == null && !CUICheckDialog.IsVisible(); i++)
                    Game.Frames(1);
                Game.Frames(40);
            }
            finally
            {
                CommonData.CheckUpdate = false;
            }
        }
        return answer;
    }

    [Fact]
    public void NewerVersionOnTheLocalServerPopsTheUpdateDialog()
    {
        GooglePlayDownloader.VersionCode = 1;
        try
        {
            // No answer comes back, because the update dialog is shown instead.
            Assert.Null(CheckVersion("2"));
            Assert.NotNull(GUI.Host_FindDrawn(CommonData.UIContent(203001)));
            Assert.False(CommonData.LastVersion);

            Game.Frames(70);
            Assert.True(Game.Click(CommonData.UIContent(203003)));
            Assert.Contains(EngineHost.OpenedURLs, u => u.StartsWith("market://"));
        }
        finally
        {
            CommonData.LastVersion = true;
            CUICheckDialog.CloseImmediate();        // the forced-update dialog stays open otherwise
        }
    }

    [Fact]
    public void SameVersionMarksTheLastVersionAndTheUpdateReward()
    {
        GooglePlayDownloader.VersionCode = 1;
        Assert.True(CheckVersion("1"));
        Assert.True(CommonData.LastVersion);
        Assert.Equal((int)MPlayerPrefab.State.GIVE_NOT, MPlayerPrefab.GetIntUnique("UpdateVersionReward_" + ServerInterface.VersionForReward()));
        Assert.Null(GUI.Host_FindDrawn(CommonData.UIContent(203001)));
    }

    [Fact]
    public void CompletedAchievementIsReportedAsAKIdThroughPlayGames()
    {
        Game.Start("LogoPage");
        Game.Frames(100);
        Assert.IsType<IGooglePlayGame>(IGameCenter.Instance);
        Assert.True(IGameCenter.IsLoggedInGameCenter);
        CMainPlayer pc = new GameObject("MainPlayer").AddComponent<CMainPlayer>();
        pc.LoadData();
        Social.Host_Achievements.Clear();

        pc.AddGameMoney(10000);

        Assert.Equal(100, MPlayerPrefab.GetInt("Achievement25015"));
        Assert.Equal(100.0, Social.Host_Achievements["AK25015"]);
    }
}
