using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// One test at a time, classes by name, so runs repeat.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("ByName", "GLib.Tests")]

public class ByName : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName);
    }
}

// Test helper: the game on the engine stand-in as the host starts it, with PlayerPrefs of its own.
public static class Game
{
    public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "glib-tests", System.Diagnostics.Process.GetCurrentProcess().Id + ".json");

    public static GameServerStandIn.GameServer Server { get { return Program.Server; } }

    // A fresh engine (and fresh PlayerPrefs unless keep), then the scene loaded and its first frame run.
    public static void Start(string scene, bool keep = false)
    {
        EngineHost.Reset();
        typeof(CDaemon).GetProperty("isQuitting").SetValue(null, false); // an earlier test's quit does not carry over
        // nor its sign-in: a new run signs in again on its first title screen
        Fresh(typeof(LogoPage), "m_bFirstAuth", true);
        Fresh(typeof(IGameCenter), "m_bLoginGameCenter", false);
        Fresh(typeof(IGameCenter), "m_sPlayerID", null);
        Fresh(typeof(IGameCenter), "m_sPlayerName", null);
        Fresh(typeof(GooglePlayGames.PlayGamesPlatform), "m_Instance", null);
        Program.Start(Prefs);
        if (!keep)
        {
            MPlayerPrefab.DeleteAll();
            MPlayerPrefab.LoadUniqueConfig("[{},{},{}]");   // the signed-in player kept in memory goes with the file
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            MPlayerPrefab.Init();                           // as the app's first start on an empty file
        }
        if (scene != null)
        {
            Application.LoadLevel(scene);
            EngineHost.Frame();
        }
    }

    static void Fresh(System.Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    public static void Frames(int n)
    {
        Program.Frames(n);
    }

    public static bool Click(string what)
    {
        return Program.Click("\"" + what + "\"");
    }
}
