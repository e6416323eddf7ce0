/*
 * Parses monster art rows into MonsterArtEntry objects kept by model key with double quotes
 * removed. MonsterArtTable creates one entry per distinct key. _Update reads the model name and
 * five numbers; floats use the invariant culture, so the decimal separator is always a dot
 * whatever the device locale.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

public class MonsterArtEntry : GUtTableEntry
{
	// Members
	public string	m_sModel;
	public int		m_iWeaponType;
	public float	m_fDeadTime;
	public float	m_fHitBackDistance;
	public float	m_fHitBackTime;
	public float	m_fArtMoveSpeed;
	
	// Constructor
	public MonsterArtEntry() {}
	
	// Member Functions
	public override void _Update(string[] sRow)
	{
		m_sModel			= sRow[0].Replace("\"", string.Empty);
		m_iWeaponType		= int.Parse(sRow[1]);
		m_fDeadTime			= float.Parse(sRow[2], CultureInfo.InvariantCulture);
		m_fHitBackDistance	= float.Parse(sRow[3], CultureInfo.InvariantCulture);
		m_fHitBackTime		= float.Parse(sRow[4], CultureInfo.InvariantCulture);
		m_fArtMoveSpeed		= float.Parse(sRow[5], CultureInfo.InvariantCulture);
	}
}

public class MonsterArtTable : GUtTableLoader
{
	// Members
	public Dictionary<string, MonsterArtEntry>	m_mapEntry	= new Dictionary<string, MonsterArtEntry>();
	
	// Constructor
	public MonsterArtTable() {}
	
	// Member Functions
	protected override GUtTableEntry _MakeEntry(string sKey)
	{		
		// Quotes are stripped before the duplicate check, so "Orc" and Orc count as the same key;
		// the second gets null.
		sKey = sKey.Replace("\"", string.Empty);
		if( m_mapEntry.ContainsKey(sKey)) return null;
		
		MonsterArtEntry pEntry = new MonsterArtEntry();
		m_mapEntry.Add(sKey, pEntry);
		return pEntry;		
	}
}
