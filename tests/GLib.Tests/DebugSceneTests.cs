using System.Reflection;
using UnityEngine;
using Xunit;

// The PathFindTest scene: PathFinder scans the box under "Collider" into its 120x120 grid over -10..10.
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

        Assert.True(machine.m_ResList.Count > 2);
        for (int i = 1; i < machine.m_ResList.Count; i++)
            for (float t = 0; t <= 1; t += 0.02f)
                Assert.False(finder.CheckObstacle(Vector3.Lerp(machine.m_ResList[i - 1], machine.m_ResList[i], t)));
        Assert.True(finder.CheckObstacle(Vector3.zero));
    }

    [Fact]
    public void ARescanKeepsTheGridsSize()
    {
        PathFinder finder = Start();
        PathFindData data = (PathFindData)typeof(PathFinder).GetField("m_PathFindData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(finder);
        Assert.Equal(120 * 120, data.Size);

        finder.RescanPathFind();

        Assert.Equal(120 * 120, data.Size);
        Assert.True(finder.CheckObstacle(Vector3.zero));
        Assert.False(finder.CheckObstacle(new Vector3(-3, 0, 0)));
    }
}
