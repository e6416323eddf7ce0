using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DataTests
{
    // CommonData loads once a process: fresh tables and the flag cleared make ReadyToUse load again.
    static void LoadAfresh()
    {
        Game.Start(null);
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
        Assert.DoesNotContain(EngineHost.Log, l => l.Contains("Fail") || l.StartsWith("[Exception]"));
        Assert.NotEmpty(CommonData.m_pItemTable.m_mapEntry);
        Assert.NotEmpty(CommonData.m_pStoreTable.m_mapEntry);
        Assert.NotEmpty(CommonData.m_pMonsterTable.m_mapEntry);
        Assert.NotEmpty(CommonData.m_pUIContentTable.m_mapEntry);
    }

    [Fact]
    public void StoreRowsAndWaveRowsNameRowsOfTheOtherTables()
    {
        LoadAfresh();
        foreach (StoreTableEntry row in CommonData.m_pStoreTable.m_mapEntry.Values)
        {
            Assert.True(CommonData.m_pItemTable.m_mapEntry.ContainsKey(row.m_iItemID), "store " + row.m_iID + " item " + row.m_iItemID);
            Assert.True(CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(CommonData.m_pItemTable.m_mapEntry[row.m_iItemID].m_iNameID), "store " + row.m_iID + " name");
        }

        var ai = new AITable();
        Assert.True(ai.ParseText(((TextAsset)Resources.Load("ai")).text));
        var art = new MonsterArtTable();
        Assert.True(art.ParseText(((TextAsset)Resources.Load("monster_art")).text));
        string[] waves = Directory.GetFiles(EngineHost.ResourcesPath, "*.txt").Select(Path.GetFileNameWithoutExtension)
            .Where(n => n.StartsWith("level_") || n.StartsWith("arena_")).ToArray();
        Assert.NotEmpty(waves);
        foreach (int onslaught in Enumerable.Range(1, 10))
            Assert.Contains("level_1_" + onslaught.ToString("00"), waves);
        foreach (string name in waves)
        {
            var table = new MonsterEnterTable();
            Assert.True(table.ParseText(((TextAsset)Resources.Load(name)).text), name);
            foreach (MonsterEnterEntry row in table.m_vWaveData.Where(w => w != null).SelectMany(w => w.m_vBatch).SelectMany(b => b.m_vEntry))
            {
                Assert.True(CommonData.m_pMonsterTable.m_mapEntry.ContainsKey(row.m_iMonsterID), name + " monster " + row.m_iMonsterID);
                Assert.True(art.m_mapEntry.ContainsKey(CommonData.m_pMonsterTable.m_mapEntry[row.m_iMonsterID].m_sModel), name + " art " + row.m_iMonsterID);
                Assert.True(ai.m_mapEntry.ContainsKey(row.m_iAI), name + " AI " + row.m_iAI);
            }
        }
    }
}
