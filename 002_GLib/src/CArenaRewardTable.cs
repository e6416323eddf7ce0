/*
 * Keeps arena gold reward rows in two maps: by row key in m_mapEntry, and by arena ID and then
 * difficulty in m_mapArenaReward. _MakeEntry makes one entry per new key and sets InsertToMap as
 * its callback, which _Update calls after reading columns 1 to 3.
 */
using System;
using System.Collections.Generic;

//-------------------------------------------------------------------------
public class CArenaRewardEntry : GUtTableEntry
{
	public int m_iArenaID;
	public int m_iDifficulty;
	public float m_fGoldPercentage;

	public Action<CArenaRewardEntry> m_fnCallback;
	
	public CArenaRewardEntry()
	{
		
	}
	
	public override void _Update(string[] sRow)
	{
		// Column 0 is not read here. m_fnCallback is set only by _MakeEntry, so an entry created
		// any other way throws NullReferenceException at the end of this method.
		m_iArenaID = int.Parse(sRow[1]);
		m_iDifficulty = int.Parse(sRow[2]);
		// The table stores a percentage, kept as is (150 stays 150): the menus show it with "%" and the
		// fight divides Arena_Bonus by 100.
		m_fGoldPercentage = float.Parse(sRow[3], System.Globalization.CultureInfo.InvariantCulture);
		
		m_fnCallback(this);
	}
}

//-------------------------------------------------------------------------
public class CArenaRewardTable : GUtTableLoader
{
	//////////////////////////////////////////////////////////////////////////
	// 资料区
	public Dictionary<int, CArenaRewardEntry> m_mapEntry = new Dictionary<int, CArenaRewardEntry>();

	public Dictionary<int, Dictionary<int, CArenaRewardEntry> > m_mapArenaReward = new Dictionary<int, Dictionary<int, CArenaRewardEntry> >();
	
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if(m_mapEntry.ContainsKey(iKey))
			return null;
		
		CArenaRewardEntry pEntry = new CArenaRewardEntry();
		pEntry.m_fnCallback = InsertToMap;
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}

	private void InsertToMap(CArenaRewardEntry pEntry)
	{
		if(!m_mapArenaReward.ContainsKey(pEntry.m_iArenaID))
			m_mapArenaReward.Add(pEntry.m_iArenaID, new Dictionary<int, CArenaRewardEntry>());
		
		// When two rows share an arena and difficulty, the first row read stays.
		if(!m_mapArenaReward[pEntry.m_iArenaID].ContainsKey(pEntry.m_iDifficulty))
			m_mapArenaReward[pEntry.m_iArenaID].Add(pEntry.m_iDifficulty, pEntry);
	}
}
