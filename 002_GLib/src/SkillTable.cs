/*
 * Loads skill rows into m_mapEntry, keyed by integer ID, keeping only the first row for each ID.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillEntry:GUtTableEntry
{
	public int m_iSkillID;
	public string m_sIcon;
	public List<int>	m_vPose = new List<int>();
	
	public override void _Update(string[] sRow)
	{
		m_iSkillID = int.Parse(sRow[0]);
		m_sIcon = sRow[1];
		// Reads up to ten pose IDs from columns 2 to 11 and stops at the first 0, so the row
		// 5,icon,3,7,0 yields poses 3 and 7.
		for(int i = 0;i != 10;i++)
		{
			int iPose = int.Parse(sRow[2+i]);
			if(iPose == 0)
				break;
			m_vPose.Add(iPose);
		}
	}	
}

public class SkillTable:GUtTableLoader
{
	public Dictionary<int , SkillEntry> m_mapEntry = new Dictionary<int, SkillEntry>();
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if(m_mapEntry.ContainsKey(iKey) == true)
		{
			return null;
		}
		SkillEntry entry = new SkillEntry();
		m_mapEntry.Add(iKey , entry);
		return entry;
	}
}
