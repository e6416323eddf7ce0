/*
 * Parses per-level attribute rows. Each of attack, max HP, penetrate and armor has a base value
 * plus silver and gold values. Entries are kept in CPlayerAttrLevelTable's map under the key the
 * loader gives to _MakeEntry.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPlayerAttrLevelEntry : GUtTableEntry
{
    public int m_iLV;
    public int m_iAtk;
	public int m_iAtkSilver;
	public int m_iAtkGold;

    public int m_iMaxHP;
	public int m_iMaxHPSilver;
	public int m_iMaxHPGold;

    public int m_iPenetrate;
	public int m_iPenetrateSilver;
	public int m_iPenetrateGold;

    public int m_iArmor;
	public int m_iArmorSilver;
	public int m_iArmorGold;
	
    /// <summary>
    /// Columns come in groups of three per attribute, base, silver and gold, starting at column 1
    /// after the level. So the row needs 13 integer columns in all.
    /// </summary>
    public override void _Update(string[] sRow)
    {
        m_iLV = int.Parse(sRow[0]);
        m_iAtk = int.Parse(sRow[1]);
		m_iAtkSilver = int.Parse(sRow[2]);
		m_iAtkGold = int.Parse(sRow[3]);
		
        m_iMaxHP = int.Parse(sRow[4]);
		m_iMaxHPSilver = int.Parse(sRow[5]);
		m_iMaxHPGold = int.Parse(sRow[6]);
		
        m_iPenetrate = int.Parse(sRow[7]);
		m_iPenetrateSilver = int.Parse(sRow[8]);
		m_iPenetrateGold = int.Parse(sRow[9]);
		
        m_iArmor = int.Parse(sRow[10]);
		m_iArmorSilver = int.Parse(sRow[11]);
		m_iArmorGold = int.Parse(sRow[12]);
    }
}

public class CPlayerAttrLevelTable : GUtTableLoader
{
    public Dictionary<int, CPlayerAttrLevelEntry> m_mapEntry = new Dictionary<int, CPlayerAttrLevelEntry>();

    /// <summary>
    /// Returns null for a key already present, leaving the first entry in place. Otherwise the
    /// entry is stored, then returned.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new CPlayerAttrLevelEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
