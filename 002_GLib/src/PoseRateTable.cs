/*
 * Parses pose rows and indexes them by pose name, not by the row key. _MakeEntry always makes a
 * new entry and does not store it. The entry goes into the map only when _Loaded is called with
 * it, after m_sPoseName has been set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPoseRateEntry : GUtTableEntry
{
	public string m_sPoseName;
	public int m_iAttackRate;//实数的万倍
	public int m_iPenetrateRate;// 实数的万倍
	public float m_fHitBackDistance;// 被击退的距离
	
	/// <summary>
	/// Stored as a value times 10,000, so 15000 gives 1.5.
	/// </summary>
	public float AttackRate
	{
		get
		{
			return (float)m_iAttackRate*0.0001f;
		}
	}

	public float PenetrateRate
	{
		get
		{
			return (float)m_iPenetrateRate*0.0001f;
		}
	}
	
    /// <summary>
    /// Column 0 is skipped. InvariantCulture makes "0.5" parse the same way on every system locale.
    /// </summary>
    public override void _Update(string[] sRow)
    {
		m_sPoseName = sRow[1].Replace("\"", string.Empty);
        m_iAttackRate = int.Parse(sRow[2]);
        m_iPenetrateRate = int.Parse(sRow[3]);
        m_fHitBackDistance = float.Parse(sRow[4], System.Globalization.CultureInfo.InvariantCulture);
    }
}
public class CPoseRateTable : GUtTableLoader
{
    public Dictionary<string, CPoseRateEntry> m_mapEntry = new Dictionary<string, CPoseRateEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
		return new CPoseRateEntry();
	}
	
    /// <summary>
    /// Dictionary.Add throws ArgumentException if two rows share the same pose name.
    /// </summary>
    protected override void _Loaded(GUtTableEntry entry)
    {
        CPoseRateEntry poseEntry = (CPoseRateEntry )entry;
		m_mapEntry.Add(poseEntry.m_sPoseName,poseEntry);
	}
}
