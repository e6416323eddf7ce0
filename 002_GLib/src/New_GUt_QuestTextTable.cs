/*
 * Stores quest names and content text in a dictionary by key and finds them by quest text id.
 * _MakeEntry registers each entry, and _Update fills it from a row.
 */
using UnityEngine;
using System.Collections.Generic;

// QuestText(퀘스트 내용) 테이블 Entry
public class QuestTextTableEntry : GUtTableEntry
{
    public int m_iKey;		// 인덱스
	public int m_iQuestTextID;		// 퀘스트텍스트ID

	public string m_strQuestName;
	public string m_strQuestContent;

    public override void _Update(string[] sRow)
	{
        m_iKey				= int.Parse(sRow[0]);

		// Column 1 is parsed as the text id, which can differ from the key in column 0; columns 2
		// and 3 are kept as raw strings.
		m_iQuestTextID		= int.Parse(sRow[1]);

		m_strQuestName		= sRow[2];
		m_strQuestContent	= sRow[3];
	}
};

// QuestText 테이블
public class QuestTextTable : GUtTableLoader
{
	public Dictionary<int, QuestTextTableEntry> m_mapEntry = new Dictionary<int, QuestTextTableEntry>();

	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		QuestTextTableEntry pEntry = new QuestTextTableEntry();
		// Dictionary.Add throws if the key is already present.
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}

    /// <summary>
    /// Linear scan by text id rather than by key; returns the first match, or null.
    /// </summary>
    public QuestTextTableEntry FindEntryByID(int questTextID)
    {
        QuestTextTableEntry entry = null;

        foreach (QuestTextTableEntry temp in m_mapEntry.Values)
        {
            if (questTextID == temp.m_iQuestTextID)
            {
                entry = temp;
                break;
            }
        }

        return entry;
    }
}
