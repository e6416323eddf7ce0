/*
 * Checks that CommonData's tables load from scratch without logging a failure.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class DataTests
{
    // CommonData loads once a process: fresh tables and the flag cleared make ReadyToUse load again.
    static void LoadAfresh()
    {
        Game.Start(null);
        // Each public static m_p field whose type comes from the game's own assembly and is not
        // readonly gets a new empty instance, so the load has to fill it again.
        foreach (FieldInfo f in typeof(CommonData).GetFields(BindingFlags.Public | BindingFlags.Static))
            if (f.Name.StartsWith("m_p") && f.FieldType.Assembly == typeof(CommonData).Assembly && !f.IsInitOnly)
                f.SetValue(null, System.Activator.CreateInstance(f.FieldType));
        typeof(CommonData).GetField("m_bReady", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        Assert.True(CommonData.ReadyToUse);
    }

    [Fact]
    public void ReadyToUseLoadsEveryTableWithoutFailure()
    {
        LoadAfresh();
        // A log line containing Fail, or one starting with [Exception], counts as a failed load.
        Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Fail") || l.StartsWith("[Exception]"));
        Assert.NotEmpty(CommonData.m_pItemTable.m_mapEntry);
        Assert.NotEmpty(CommonData.m_pStoreTable.m_mapEntry);
        Assert.NotEmpty(CommonData.m_pMonsterTable.m_mapEntry);
        Assert.NotEmpty(CommonData.m_pUIContentTable.m_mapEntry);
    }
}
