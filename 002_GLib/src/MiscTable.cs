/*
 * Parses each row into a fixed block of 20 integers, stored by row key in CMiscTable's map.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMiscEntry : GUtTableEntry
{
    public int[] m_Params = new int[20];
    
    public override void _Update(string[] sRow)
    {
        // Exactly 20 columns are read. Extra columns are ignored, and a row with fewer columns
        // throws.
        for (int i=0; i!=m_Params.Length; ++i)
        {
            m_Params[i] = int.Parse(sRow[i]);
        }
    }
}

public class CMiscTable : GUtTableLoader
{
    public Dictionary<int, CMiscEntry> m_mapEntry = new Dictionary<int, CMiscEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new CMiscEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
