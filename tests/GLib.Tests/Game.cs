using System.Collections.Generic;
using System.IO;
using System.Linq;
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
        Program.Start(Prefs);
        if (!keep)
        {
            MPlayerPrefab.DeleteAll();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        if (scene != null)
        {
            Application.LoadLevel(scene);
            EngineHost.Frame();
        }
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
