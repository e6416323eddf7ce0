/*
 * Two tests drive the game through the Game and Program helpers. The first clicks from
 * MultiplayerMenu down to a campaign section and checks the wave label drawn for the fight. The
 * second starts a second game process on MultiplayerPage and waits until it logs that its server
 * is up. Only then does it join the lobby here, stepping both processes until the room appears.
 * After the host quits, it runs frames until the listing expires.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class LanPvpTests
{
    // MultiplayerMenu: onslaught 1, section 3 hosts the fight, which starts at the section's first wave.
    [Fact]
    public void MultiplayerMenuHostsTheFightAtTheSectionsFirstWave()
    {
        Game.Start("MultiplayerMenu");
        Game.Frames(30);
        // Program.Click takes a screen position as one "x y" string; the 30 frames let the section
        // panel appear before "Section 3" is looked up by its label.
        Program.Click("260 380");
        Game.Frames(30);
        Assert.True(Game.Click("Section 3"));
        Game.Frames(200);
        Assert.Contains(GUI.Host_Drawn, d => d.Text == "1 - 21");
    }

    // A second host process opens a room in MultiplayerPage; this process's RealTimePvp finds it on loopback.
    [Fact]
    public void RoomListHoldsTheOtherProcessRoomUntilItExpires()
    {
        var opened = new ManualResetEventSlim();
        // DOTNET_HOST_PATH, when set, names the dotnet executable running the tests, otherwise
        // "dotnet" is found on PATH. Redirecting both streams requires UseShellExecute to be
        // false.
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
        };
        // The host gets its own prefs file under the temp folder, a fresh start and the scene to
        // open.
        foreach (string a in new[] { Path.Combine(AppContext.BaseDirectory, "Host.dll"), "--fresh", "--prefs",
            Path.Combine(Path.GetTempPath(), "glib-tests", "lan_host.json"), "--scene", "MultiplayerPage" })
            start.ArgumentList.Add(a);
        using (Process host = Process.Start(start))
        {
            // The handler is attached before BeginOutputReadLine so no early line is missed.
            host.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.Contains("Initialize server named")) opened.Set(); };
            host.BeginOutputReadLine();
            Assert.True(opened.Wait(20000));

            Game.Start(null);
            Game.Frames(1);
            CDaemon<RealTimePvp>.Instance.JoinLobby();
            // Up to 500 rounds; each sends the host a "wait 1" command and runs one local frame,
            // so both sides advance until discovery.
            for (int i = 0; i < 500 && RealTimePvp.RoomList.Count == 0; i++)
            {
                host.StandardInput.WriteLine("wait 1");
                Game.Frames(1);
                Thread.Sleep(10);
            }
            // Single fails on no room as well as on more than one.
            Room room = RealTimePvp.RoomList.Values.Single();
            Assert.Equal("Knight", room.player.m_sName);
            // A room id unlike this process's own guid shows the room came from the other process.
            Assert.NotEqual(Network.player.guid, room.id);

            host.StandardInput.WriteLine("quit");
            Assert.True(host.WaitForExit(10000));
        }
        // With the host gone, the room is still listed 270 frames later but not 40 frames after
        // that, so it expires between the two checks.
        Game.Frames(270);
        Assert.Single(RealTimePvp.RoomList);
        Game.Frames(40);
        Assert.Empty(RealTimePvp.RoomList);
        // Static state, reset and applied by one frame.
        RealTimePvp.manualMatch = false;
        Game.Frames(1);
    }
}
