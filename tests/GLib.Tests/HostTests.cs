using UnityEngine;
using Xunit;

// The start: the host runs LogoPage, the first scene, through its story and title.
public class HostTests
{
    [Fact]
    public void FirstRunTapGoesThroughLoadingPageToTheBattleALaterRunToTheMainPage()
    {
        Game.Start("LogoPage");
        Game.Frames(150);                   // the three story parts, then the title
        Assert.Equal("Story", MPlayerPrefab.GetString("FirstTime"));
        Program.Click("512 600");
        Game.Frames(40);
        Assert.Equal("LoadingPage", Application.loadedLevelName);
        Assert.Equal("Fighting_01", MPlayerPrefab.GetString("NextLoadingPage"));
        Game.Frames(140);
        Assert.Equal("Fighting_01", Application.loadedLevelName);
        Application.Quit();                 // the battle saves on quit

        Game.Start("LogoPage", true);
        Game.Frames(60);                    // straight to the title
        Program.Click("512 600");
        Game.Frames(180);
        Assert.Equal("MainPage", Application.loadedLevelName);
    }
}
