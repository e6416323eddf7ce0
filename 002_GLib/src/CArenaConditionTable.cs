/*
 * Keeps arena condition rows in two maps: by row key in m_mapEntry, and by arena ID and then
 * difficulty in m_mapArenaCondition. _MakeEntry creates one entry per new key and sets InsertToMap
 * as its callback. _Update calls that callback after reading columns 1 to 4, so the nested map
 * fills as each row is read.
 */
using System;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class CArenaConditionEntry : GUtTableEntry
{
	public int m_iArenaID;
	public int m_iDifficulty;
	public int m_iSilver;	//0为不限
	public int m_iLevel;	//0为不限
	public Action<CArenaConditionEntry> m_fnCallback;
	
	public CArenaConditionEntry()
	{
		
	}
	
	public override void _Update(string[] sRow)
	{
		m_iArenaID = int.Parse(sRow[1]);
		m_iDifficulty = int.Parse(sRow[2]);
		m_iSilver = int.Parse(sRow[3]);
		m_iLevel = int.Parse(sRow[4]);
		
		m_fnCallback(this);
	}
}

//-------------------------------------------------------------------------
public class CArenaConditionTable : GUtTableLoader
{
	//////////////////////////////////////////////////////////////////////////
	// 资料区
	public Dictionary<int, CArenaConditionEntry> m_mapEntry = new Dictionary<int, CArenaConditionEntry>();
	
	public Dictionary<int, Dictionary<int, CArenaConditionEntry> > m_mapArenaCondition = new Dictionary<int, Dictionary<int, CArenaConditionEntry> >();
	
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		// A repeated key returns null, and the first entry made for it stays.
		if(m_mapEntry.ContainsKey(iKey))
			return null;
		
		CArenaConditionEntry pEntry = new CArenaConditionEntry();
		pEntry.m_fnCallback = InsertToMap;
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}
	
	private void InsertToMap(CArenaConditionEntry pEntry)
	{
		if(!m_mapArenaCondition.ContainsKey(pEntry.m_iArenaID))
			m_mapArenaCondition.Add(pEntry.m_iArenaID, new Dictionary<int, CArenaConditionEntry>());
		
		// When two rows share an arena and difficulty, the first row read stays in the nested map.
		if(!m_mapArenaCondition[pEntry.m_iArenaID].ContainsKey(pEntry.m_iDifficulty))
			m_mapArenaCondition[pEntry.m_iArenaID].Add(pEntry.m_iDifficulty, pEntry);
	}
}
