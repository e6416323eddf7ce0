/*
 * Loads quest reward rows and finds rewards by player and quest level. _MakeEntry registers each
 * new entry in m_mapEntry under its key, and _Update fills the entry from one row's string cells.
 */
using UnityEngine;
using System.Collections.Generic;

// QuestReward(퀘스트 보상) 테이블 Entry
public class QuestRewardTableEntry : GUtTableEntry
{
	public int	m_iKey;		// 인덱스
    public int	m_iPlayerLV;// 플레이어레벨
	public int	m_iQuestLV;	// 퀘스트 레벨

    public enum RewardType
    {
        None = 0,
        Silver,
        Gold,
        Exp,
        Item,
    }
    public RewardType m_RewardType;		// 보상종류
    public int m_iItemID;			// 아이템 ID
    public int m_iRewardValue;		// 보상 양
    public override void _Update(string[] sRow)
	{
		// Cells are read in fixed column order 0–5, and int.Parse throws on a non-numeric cell.
		// The RewardType cast accepts numbers outside the enum, for example 7 stays 7.
		m_iKey			= int.Parse(sRow[0]);
        m_iPlayerLV     = int.Parse(sRow[1]);
        m_iQuestLV      = int.Parse(sRow[2]);
        m_RewardType    = (RewardType)int.Parse(sRow[3]);
        m_iItemID       = int.Parse(sRow[4]);
        m_iRewardValue  = int.Parse(sRow[5]);
	}
};

// QuestReward 테이블
public class QuestRewardTable : GUtTableLoader
{
	public Dictionary<int, QuestRewardTableEntry> m_mapEntry = new Dictionary<int, QuestRewardTableEntry>();

	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		QuestRewardTableEntry pEntry = new QuestRewardTableEntry();
		// Dictionary.Add throws if the key already exists.
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}

    /// <summary>
    /// Scans every entry in dictionary order and returns the first that matches both levels, or
    /// null if none does.
    /// </summary>
    public QuestRewardTableEntry FindEntryByLV(int playerLV, int questLV)
    {
        QuestRewardTableEntry entry = null;

        foreach (QuestRewardTableEntry temp in m_mapEntry.Values)
        {
            if (temp.m_iPlayerLV == playerLV && temp.m_iQuestLV == questLV)
            {
                entry = temp;
                break;
            }
        }

        return entry;
    }
}
