/*
 * Loads the debug scenes and checks their visible results. Start loads PathFindTest and returns
 * the PathFind object's PathFinder after one frame, and the two path tests share it: one hands it
 * to a PathFindMachine and walks the path that comes back, and the other rescans it and reads its
 * private grid. The last test steps through four scenes, each started fresh by Game.Start.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The PathFindTest scene: PathFinder scans the box under "Collider" into its 120x120 grid over -10..10. Then the other
// debug scenes and Testing.PlayLevelUp.
public class DebugSceneTests
{
    static PathFinder Start()
    {
        Game.Start("PathFindTest");
        Game.Frames(1);
        return GameObject.Find("PathFind").GetComponent<PathFinder>();
    }

    [Fact]
    public void APathFoundByPathFinderGoesAroundTheObstacle()
    {
        PathFinder finder = Start();
        PathFindMachine machine = new PathFindMachine();
        finder.InitPathFindMachine(machine);

        Assert.Equal(PathFindState.OK, machine.FindPath(new Vector3(-3, 0, 0), new Vector3(3, 0, 0)));

        // A straight line from -3 to 3 would cross the box at the origin, so the path needs at
        // least one turn.
        Assert.True(machine.m_ResList.Count > 2);
        // Samples each leg of the path every 0.02 of its length, and no sample may fall in an
        // obstacle cell.
        for (int i = 1; i < machine.m_ResList.Count; i++)
            for (float t = 0; t <= 1; t += 0.02f)
                Assert.False(finder.CheckObstacle(Vector3.Lerp(machine.m_ResList[i - 1], machine.m_ResList[i], t)));
        Assert.True(finder.CheckObstacle(Vector3.zero));
        // With 120 cells over 20 units, each cell is about 0.167 wide, so -0.45 still lands in the
        // box's cells while 0.75 is clear.
        Assert.True(finder.CheckObstacle(new Vector3(0, 0, -0.45f)));   // the box's own cells, not the next z row
        Assert.False(finder.CheckObstacle(new Vector3(0, 0, 0.75f)));
    }

    [Fact]
    public void ARescanKeepsTheGridsSize()
    {
        PathFinder finder = Start();
        // The grid is private and is read through reflection; Size is its cell count, 120 x 120 =
        // 14400.
        PathFindData data = (PathFindData)typeof(PathFinder).GetField("m_PathFindData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(finder);
        Assert.Equal(120 * 120, data.Size);

        finder.RescanPathFind();

        Assert.Equal(120 * 120, data.Size);
        Assert.True(finder.CheckObstacle(Vector3.zero));
        Assert.False(finder.CheckObstacle(new Vector3(-3, 0, 0)));
    }

    [Fact]
    public void TheOtherDebugScenesShowTheirEffectToastAndObjectsAndPlayLevelUpMarksThePlayer()
    {
        Game.Start("SFXTest");
        Game.Frames(2);
        Assert.Equal("level_up(Clone)", GameObject.Find("Character").transform.GetChild(0).name);   // the effect bound to the posing character

        Game.Start("AchievementTester");
        Game.Frames(2);
        Assert.Null(GUI.Host_FindDrawn("Achievement unlocked!"));
        Assert.True(Game.Click("Test toast"));
        Game.Frames(30);
        Assert.NotNull(GUI.Host_FindDrawn("Achievement unlocked!"));

        Game.Start("MDetected");
        Game.Frames(1);
        Assert.NotNull(GUI.Host_FindDrawn("O0: MDetected"));   // the scene's objects listed
        // In MDetected, F11 loads LogoPage.
        Program.Play(new StringReader("key F11\n"));
        Assert.Equal("LogoPage", Application.loadedLevelName);

        Game.Start("Fighting_01");
        Game.Frames(2);
        Assert.Null(GameObject.Find("level_up(Clone)"));
        // The level_up effect is absent until this call, which hangs it under the player's avatar
        // object.
        Testing.PlayLevelUp();
        Assert.Equal("char_move_avatar(Clone)", GameObject.Find("level_up(Clone)").transform.parent.name);
    }
}
