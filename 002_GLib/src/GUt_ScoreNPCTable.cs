using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ScoreNpc
/// NPC에대한 全 데이타
/// </summary>
public class ScoreNPCTableEntry : GUtTableEntry
{
	public int	m_iKey;						// Index

	public string m_strNPCName;				// NPC Name
	public string m_strNPCIconName;			// 아이콘 이미지명

	/// <summary>
	/// Columns: key, NPC name, icon image name. The strings are stored as read.
	/// </summary>
	public override void _Update(string[] sRow)
	{
		m_iKey = int.Parse(sRow[0]);

		m_strNPCName = sRow[1];
		m_strNPCIconName = sRow[2];
	}
}

// 몬스터 정보 테이블
public class ScoreNPCTable : GUtTableLoader
{
	public Dictionary<int, ScoreNPCTableEntry> m_mapEntry = new Dictionary<int, ScoreNPCTableEntry>();

	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		ScoreNPCTableEntry pEntry = new ScoreNPCTableEntry();
		// Dictionary.Add throws if a key repeats.
		m_mapEntry.Add(iKey, pEntry);

		return pEntry;
	}

}
