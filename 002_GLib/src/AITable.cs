/*
 * Parses rows of an AI table into AIEntry objects kept in a dictionary by row key. AITable creates
 * and registers one empty entry per new key. AIEntry._Update fills an entry from the string
 * columns of one row.
 */
using System;
using System.Collections.Generic;

public class AIEntry : GUtTableEntry
{
	// Members
	public int						m_iAIID;
	public List<int> 				m_vBehavior = new List<int>();
	public float					m_fWaitTime;
	public int						m_iSummonID;
	public Int32[]					m_vAIStateID		= new Int32[2];

	// Constructor
	public AIEntry() {}
	
	// Member Functions
	public override void _Update(string[] sRow)
	{
		m_iAIID			= int.Parse(sRow[0]);
		// Column 1 is an integer in ten-thousandths, so 15000 becomes 1.5f.
		m_fWaitTime		= int.Parse(sRow[1])*0.0001f;
		// Columns 2 to 6 hold up to five behavior IDs, and the first 0 ends the list: 12,7,0,9
		// keeps only 12 and 7.
		for( int i = 2; i != 7; ++i )
		{
			int iBehavior = int.Parse(sRow[i]);
			if(iBehavior == 0)
			{
				break;
			}
			m_vBehavior.Add(iBehavior);
		}
		m_iSummonID		= int.Parse(sRow[7]);
		m_vAIStateID[0]	= int.Parse(sRow[8]);
		m_vAIStateID[1]	= int.Parse(sRow[9]);
	}
}

public class AITable : GUtTableLoader
{
	// Members
	public Dictionary<int, AIEntry>	m_mapEntry	= new Dictionary<int, AIEntry>();
	
	// Constructor
	public AITable() {}
	
	// Member Functions
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		// A repeated key keeps the first entry and gets null instead.
		if( m_mapEntry.ContainsKey(iKey)) return null;
		
		AIEntry pEntry = new AIEntry();
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;		
	}
}
