/*
 * Parses monster rows into typed stat records, keyed by the row key the loader gives to
 * _MakeEntry. The first column packs an ID and a level into one number, which _Update splits
 * apart.
 */
using UnityEngine;
using System.Collections.Generic;

public class CMonsterEntry : GUtTableEntry
{
    public int m_iID;
    public int m_iLv;
    public string m_sModel;
    public int m_iExp;
    public int m_iSilver;
    public int m_iGold;
    public int m_iMaxHP;
    public int m_iAtk;
    public int m_iDef;
    public int m_iPenetrate;
    public int m_iArmor;
    public int m_iSpeed;
    public int m_iScore;
	public int m_iSizeScale;
	public int m_iMoveScale;
	public int m_iAttackRangeScale;

    public override void _Update(string[] sRow)
    {
        // The packed value holds the level in its last two decimal digits. For example, 12345
        // gives m_iID 123 and m_iLv 45, so levels run from 0 to 99.
        int iID = int.Parse(sRow[0]);

        m_iID = iID / 100;
        m_iLv = iID % 100;
        m_sModel = sRow[1];
        m_iExp = int.Parse(sRow[2]);
        m_iSilver = int.Parse(sRow[3]);
        m_iGold = int.Parse(sRow[4]);
        m_iMaxHP = int.Parse(sRow[5]);
        m_iAtk = int.Parse(sRow[6]);
        m_iDef = int.Parse(sRow[7]);
        m_iPenetrate = int.Parse(sRow[8]);
        m_iArmor = int.Parse(sRow[9]);
        m_iSpeed = int.Parse(sRow[10]);
        m_iScore = int.Parse(sRow[11]);
		m_iSizeScale = int.Parse(sRow[12]);
		m_iMoveScale = int.Parse(sRow[13]);
		m_iAttackRangeScale = int.Parse(sRow[14]);
    }
}

public class CMonsterTable : GUtTableLoader
{
    public Dictionary<int, CMonsterEntry> m_mapEntry = new Dictionary<int, CMonsterEntry>();

    /// <summary>
    /// Returns null for a duplicate key and keeps the entry that was stored first. A new entry goes
    /// into the map before it is returned.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new CMonsterEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
