/*
 * Parses player level rows holding the experience value, max HP and attack, keyed in
 * CPlayerLevelTable's map by the row key.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerLevelEntry : GUtTableEntry
{
    public int m_iLV;
    public long m_lExp;
    public int m_iMaxHP;
    public int m_iAtk;

    public override void _Update(string[] sRow)
    {
        m_iLV = int.Parse(sRow[0]);
        // Experience is parsed as a 64-bit value, so it can go beyond int.MaxValue.
        m_lExp = System.Int64.Parse(sRow[1]);
        m_iMaxHP = int.Parse(sRow[2]);
        m_iAtk = int.Parse(sRow[3]);
    }
}

public class CPlayerLevelTable : GUtTableLoader
{
    public Dictionary<int, CPlayerLevelEntry> m_mapEntry = new Dictionary<int, CPlayerLevelEntry>();

    /// <summary>
    /// Returns null for a duplicate key; the first entry stays in the map.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new CPlayerLevelEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
