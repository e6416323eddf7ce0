/*
 * Creates up to six friend bonus entries in table order and exposes each one through a named field
 * as well as the array.
 */
using UnityEngine;

public class CFriendBonusTable : GUtTableLoader 
{
	public CFriendBonusEntry m_pAtkRate;
	public CFriendBonusEntry m_pDefRate;
	public CFriendBonusEntry m_pPenetrateRate;
	public CFriendBonusEntry m_pHPRate;
	public CFriendBonusEntry m_pAngryRate;
	public CFriendBonusEntry m_pKnightRate;
	
	public CFriendBonusEntry[] m_aFriendBonusEntries = new CFriendBonusEntry[6];
	
	private int m_EntryCount = 0;
	
	
	override protected GUtTableEntry _MakeEntry(int iKey)
	{
		// iKey is not used: the first entry made is attack, the second defense, and so on. A
		// seventh call returns null.
		if( m_EntryCount >= m_aFriendBonusEntries.Length)	return null;
		m_aFriendBonusEntries[m_EntryCount] = new CFriendBonusEntry();
		switch(m_EntryCount)
		{
		case 0: m_pAtkRate = m_aFriendBonusEntries[m_EntryCount]; break;
		case 1: m_pDefRate = m_aFriendBonusEntries[m_EntryCount]; break;
		case 2: m_pPenetrateRate = m_aFriendBonusEntries[m_EntryCount]; break;
		case 3: m_pHPRate = m_aFriendBonusEntries[m_EntryCount]; break;
		case 4: m_pAngryRate = m_aFriendBonusEntries[m_EntryCount]; break;
		case 5: m_pKnightRate = m_aFriendBonusEntries[m_EntryCount]; break;
		}
		
		return m_aFriendBonusEntries[m_EntryCount++];
		
	}
}
