/*
 * Loads horse skill rows into m_mapEntry, keyed by integer ID, keeping only the first row for each
 * ID.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

public class HorseSkillEntry:GUtTableEntry
{
	public int m_iHorseID;
	public float m_fAtkRange;
	public float m_fHitFactor;
	public float m_fRushFactor;
	public string m_sUniqueSFX;
	public string m_sRunSFX;
	
	/// <summary>
	/// Expects at least six columns; the three factors use the invariant culture, so a dot is the
	/// decimal separator whatever the device locale.
	/// </summary>
	public override void _Update(string[] sRow)
	{
		m_iHorseID = int.Parse(sRow[0]);
		m_fAtkRange = float.Parse(sRow[1], CultureInfo.InvariantCulture);
		m_fHitFactor = float.Parse(sRow[2], CultureInfo.InvariantCulture);
		m_fRushFactor = float.Parse(sRow[3], CultureInfo.InvariantCulture);
		m_sUniqueSFX = sRow[4];
		m_sRunSFX = sRow[5];
	}
}

public class HorseSkillTable:GUtTableLoader
{
	public Dictionary<int, HorseSkillEntry> m_mapEntry = new Dictionary<int, HorseSkillEntry>();
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if(m_mapEntry.ContainsKey(iKey) == true)
		{
			return null;
		}
		HorseSkillEntry entry = new HorseSkillEntry();
		m_mapEntry.Add(iKey , entry);
		return entry;
	}	
}
