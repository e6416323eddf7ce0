/*
 * Runs the game's start-up from the outside: LogoPage on a first run and on a later one, the
 * expansion-file loader twice over one folder, and the batch entry in a separate host process. The
 * first two tests drive frames and taps through Game. The third starts Host.dll with dotnet, sends
 * it console lines on standard input, and reads both what it prints and the CmdLog file it writes
 * under its prefs folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

// The start: the host runs LogoPage, the first scene, through its story and title; the expansion-file loader before
// it; and the editor's batch entry (Cmd.Call) as the host runs it.
public class HostTests
{
    [Fact]
    public void FirstRunTapGoesThroughLoadingPageToTheBattleALaterRunToTheMainPage()
    {
        Game.Start("LogoPage");
        Game.Frames(150);                   // the three story parts, then the title
        // FirstTime reads Story once the story has played, and this run's tap then goes through
        // LoadingPage to the battle named in NextLoadingPage.
        Assert.Equal("Story", MPlayerPrefab.GetString("FirstTime"));
        Program.Click("512 600");
        Game.Frames(40);
        Assert.Equal("LoadingPage", Application.loadedLevelName);
        Assert.Equal("Fighting_01", MPlayerPrefab.GetString("NextLoadingPage"));
        Game.Frames(140);
        Assert.Equal("Fighting_01", Application.loadedLevelName);
        Application.Quit();                 // the battle saves on quit

        // With keep set to true, the saved prefs stay, so this run counts as a later one.
        Game.Start("LogoPage", true);
        Game.Frames(60);                    // straight to the title
        Program.Click("512 600");
        Game.Frames(180);
        Assert.Equal("MainPage", Application.loadedLevelName);
    }

    [Fact]
    public void TheLoaderFetchesAMissingExpansionFileAndGoesOnToLogoPageWithoutFetchingOneInPlace()
    {
        string folder = Path.Combine(Path.GetTempPath(), "glib-tests", "obb-" + Process.GetCurrentProcess().Id);
        Directory.CreateDirectory(folder);
        GooglePlayDownloader.ExpansionFilePath = folder;
        try
        {
            foreach (bool inPlace in new[] { false, true })     // the first run's fetch puts it in place for the second
            {
                Game.Start("OBBLoader");
                Game.Frames(30);
                Assert.Equal("LogoPage", Application.loadedLevelName);
                // The fetch is logged only when the file was missing, and in both runs a main OBB
                // path is found afterwards.
                Assert.Equal(!inPlace, EngineHost.Log.Contains("[Log] GooglePlayDownloader: FetchOBB"));
                Assert.NotNull(GooglePlayDownloader.GetMainOBBPath(folder));
            }
        }
        finally
        {
            // Reset so that later tests use the loader's default path.
            GooglePlayDownloader.ExpansionFilePath = null;
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void BatchEntryCallSetsTheMemberAndWritesCmdLog()
    {
        string folder = Path.Combine(Path.GetTempPath(), "glib-tests", "cmd-" + Process.GetCurrentProcess().Id);
        // Redirected input and output let the test send console commands and read what the host
        // prints.
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
        // --fresh and --prefs give the host its own save under folder, and -executeMethod Cmd.Call
        // sets Time.timeScale to 0.5 at start.
        foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--fresh", "--prefs", Path.Combine(folder, "prefs.json"),
            "--scene", "empty", "-executeMethod", "Cmd.Call", "Time.timeScale", "0.5" })
            start.ArgumentList.Add(arg);
        try
        {
            using (Process host = Process.Start(start))
            {
                host.StandardInput.WriteLine("console dump Time.timeScale");
                // quit ends the host and closes its output, which is what lets ReadToEnd return.
                host.StandardInput.WriteLine("quit");
                Assert.Contains("Time.timeScale = <color=yellow>0.5</color>", host.StandardOutput.ReadToEnd());
                host.WaitForExit();
            }
            // CmdLog sits in a data folder beside prefs.json and holds the same dumped line.
            Assert.Contains("Time.timeScale = <color=yellow>0.5</color>", File.ReadAllText(Path.Combine(folder, "data", "CmdLog")));
        }
        finally
        {
            Directory.Delete(folder, true);
        }
    }
}
