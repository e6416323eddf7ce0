/*
 * Tests of the main page. Each one opens MainPage with chosen save keys, taps stations on the ring
 * by computed screen positions and checks what is drawn, the level that is loaded, the saves or
 * the recorded platform calls. Two tests change static state: the platform, the push server, the
 * operator and the ads switch. They restore it in finally blocks so that later tests start from
 * the desktop defaults.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The main page: its ring of stations (CUIOrbitMenu), MainPageMenu's buttons and the menus they open.
public class MainPageTests
{
    // MainPage for a player of the given level (and campaign wave reached), the ring standing still on its first focus.
    static CUIOrbitMenu Open(int level, int wave = 1)
    {
        // The first start lets MPlayerPrefab be initialised and the level keys set before MainPage
        // loads and reads them.
        Game.Start(null);
        MPlayerPrefab.Init();
        MPlayerPrefab.SetInt("PC_Lv", level);
        MPlayerPrefab.SetInt("Level_1_Wave", wave);
        Game.Start("MainPage", true);
        Game.Frames(30);
        return GameObject.Find("TheMain").GetComponent<CUIOrbitMenu>();
    }

    // A tap on the station that stands the given steps round the ring from the focused one, placed as the ring
    // lays its stations out on the screen (an ellipse whose front, at the bottom, holds the focus).
    static void ClickStation(CUIOrbitMenu ring, int steps)
    {
        // The angle is a fraction of a full turn per station: with 6 stations, steps 1 gives π/3
        // and steps -1 gives -π/3, the neighbour on the other side.
        float a = steps * 2f * Mathf.PI / ring.Station.Length;
        // Steps 0 gives sin 0 and cos 1, that is x at the centre and y one radius below it: the
        // focused station at the ellipse's front.
        float x = (ring.m_vScreenCenter.x + Mathf.Sin(a) * ring.m_vScreenRadius.x) * Screen.width;
        float y = (ring.m_vScreenCenter.y - Mathf.Cos(a) * ring.m_vScreenRadius.y) * Screen.height;
        // Click counts y from the opposite edge to Screen coordinates, hence the flip.
        Program.Click(x + " " + (Screen.height - y));
    }

    static bool Drawn(string text)
    {
        // Only labels with alpha above zero count, so faded-out texts still in the draw list do
        // not match.
        return GUI.Host_Drawn.Exists(d => d.Text == text && d.Alpha > 0);
    }

    [Fact]
    public void AClickTurnsTheRingToAStationAndASecondClickOpensItsMenu()
    {
        CUIOrbitMenu ring = Open(1);
        Assert.Equal(1, ring.iFocusIndex);
        ClickStation(ring, 2);              // 2.4_OtherPage
        // Two steps from focus 1 lands on 3: a tap on an unfocused station only turns the ring,
        // which is why Help is not drawn yet.
        Assert.Equal(3, ring.iFocusIndex);
        Game.Frames(40);
        Assert.False(Drawn("Help"));
        // Step 0 taps the focused station, which opens its menu.
        ClickStation(ring, 0);
        Game.Frames(30);
        Assert.True(Drawn("Help"));         // OtherMenu's columns: news, arena 02, help
        Assert.True(Game.Click("back"));
        Game.Frames(30);
        Assert.NotNull(GUI.Host_FindDrawn("ExitBtn"));  // back on the main page
    }

    [Fact]
    public void TheOptionButtonLoadsOptionPageThroughLoadingPage()
    {
        Open(1);
        Assert.True(Game.Click("OptionBtn"));
        // Two frames are enough for LoadingPage to take over; 150 more reach OptionPage.
        Game.Frames(2);
        Assert.Equal("LoadingPage", Application.loadedLevelName);
        Game.Frames(150);
        Assert.Equal("OptionPage", Application.loadedLevelName);
    }

    [Fact]
    public void PvpStationIsLockedBelowLevel35()
    {
        // Level 34 is one below the lock; the same taps at 35 open the menu.
        CUIOrbitMenu ring = Open(34);
        ClickStation(ring, 1);              // 2.3_PVPPage
        Game.Frames(40);
        ClickStation(ring, 0);
        Game.Frames(10);
        Assert.True(Drawn("PvP opens at level 35."));
        Assert.Null(GUI.Host_FindDrawn("back"));       // no menu open

        ring = Open(35);
        ClickStation(ring, 1);
        Game.Frames(40);
        ClickStation(ring, 0);
        Game.Frames(30);
        Assert.True(Game.Click("back"));    // PVPMenu is open
    }

    [Fact]
    public void ExitAsksAndQuitsOnlyOnYes()
    {
        Open(1);
        Game.Click("ExitBtn");
        Game.Frames(40);
        Assert.True(Game.Click("No"));
        Game.Frames(30);
        // Answering No leaves the quit flag unset.
        Assert.False(EngineHost.Quit);
        Assert.True(Game.Click("ExitBtn"));
        Game.Frames(40);
        // The key is set while the dialog is up; finding it in the stored key list after Yes shows
        // the saves are written on quitting.
        MPlayerPrefab.SetInt("RoleMode", 1);
        Assert.True(Game.Click("Yes"));
        Game.Frames(30);
        Assert.True(EngineHost.Quit);
        Assert.Contains("\"RoleMode\":1", PlayerPrefs.GetString("0_KeyList"));
    }

    [Fact]
    public void AnOpenSectionOfTheCampaignWritesTheChoiceAndLoadsTheBattleALockedOneRefuses()
    {
        CUIOrbitMenu ring = Open(1, 15);    // sections 1 and 2 (waves 1, 11) open
        ClickStation(ring, -1);             // 2.1_LevelPage_01
        Game.Frames(40);
        ClickStation(ring, 0);
        Game.Frames(40);
        Program.Click("260 380");           // onslaught 1
        Game.Frames(30);
        Program.Click("770 287");           // section 3 (wave 21): locked
        // The tap on the locked section writes no choice at all.
        Assert.False(MPlayerPrefab.HasKey("Selected_Wave"));
        // The choice is written at once on the tap, before any frame runs.
        Program.Click("505 287");           // section 2
        Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Level"));
        Assert.Equal(1, MPlayerPrefab.GetInt("Selected_Onslaught"));
        Assert.Equal(11, MPlayerPrefab.GetInt("Selected_Wave"));
        Game.Frames(150);
        Assert.Equal("Fighting_01", Application.loadedLevelName);
    }

    [Fact]
    public void PushRegistrationPostsToTheSettingsUrlAndTheMainPageSchedulesReminders()
    {
        // Port 0 makes the OS pick a free port; the listener is stopped so HttpListener can take
        // that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        // The configured push server is kept to be put back in finally.
        string posted = null, server = RemoteNotification.gcmServer;
        using (HttpListener http = new HttpListener())
        {
            http.Prefixes.Add(url);
            http.Start();
            // Only one request is accepted; its body lands in posted.
            http.BeginGetContext(r =>
            {
                HttpListenerContext c = http.EndGetContext(r);
                posted = new StreamReader(c.Request.InputStream).ReadToEnd();
                c.Response.Close();
            }, null);
            RemoteNotification.gcmServer = url + "register.php";
            EngineHost.Platform = RuntimePlatform.Android;
            try
            {
                Game.Start("LogoPage");             // registers for push on Android
                // Up to 200 frames, ending early once the post arrives.
                for (int i = 0; i < 200 && posted == null; i++)
                    Game.Frames(1);
                Assert.Contains("task=register", posted);
                Assert.Contains("regid=local-registration-", posted);
            }
            finally
            {
                RemoteNotification.gcmServer = server;
                EngineHost.Platform = RuntimePlatform.WindowsPlayer;
            }
        }

        // Cleared so that only the calls made while MainPage opens are checked: the text of
        // content 202001, then sends for 202001 and 202002.
        AndroidJavaObject.Host_Calls.Clear();
        Open(1);
        Assert.Contains(AndroidJavaObject.Host_Calls, c => c.EndsWith(".Sender.SetText(" + CommonData.UIContent(202001) + ")"));
        Assert.Contains(AndroidJavaObject.Host_Calls, c => c.EndsWith(".Sender.Send(202001)"));
        Assert.Contains(AndroidJavaObject.Host_Calls, c => c.EndsWith(".Sender.Send(202002)"));
    }

    [Fact]
    public void UnderTheEUOperatorWithAdsTheWayToTheShopShowsItsAd()
    {
        // Ads are switched on before the page opens.
        CommonData.UseMADS = true;
        try
        {
            Open(1);
            CommonData.Operator = CommonData.OPERATOR.OPERATOR_EU;  // after the tables loaded: GLOBAL's are the ones here
            AndroidJavaObject.Host_Calls.Clear();
            Assert.True(Game.Click("ShopBtn"));
            Game.Frames(2);
            Assert.Equal("LoadingPage", Application.loadedLevelName);
            // The ad call is already recorded once LoadingPage is up.
            Assert.Contains(AndroidJavaObject.Host_Calls, c => c.EndsWith("currentActivity.DisplayAdOverlay(<ANDROID_ZONE_ID_06>, <ANDROID_SECRET_06>)"));
        }
        finally
        {
            CommonData.Operator = CommonData.OPERATOR.OPERATOR_GLOBAL;
            CommonData.UseMADS = false;
        }
    }
}
