using UnityEngine;
using System.Collections.Generic;

// Quest 테이블 Entry
public class QuestTableEntry : GUtTableEntry
{
	public int	m_iKey;		// 인덱스
    public int m_iQuestID;	// 퀘스트ID	

    // 퀘스트 고유구분 번호
    public enum QuestMainLimit 
	{
		None				= 0,	// 아무(제한값X)
		KillNPCAmount		= 1,	// NPC처치량
        ComboAmount			= 2,	// 콤보수
		PerfectClearAmount	= 3,	// 올킬
		Gold				= 4,	// 제화량
	};
	public QuestMainLimit	m_MainLimit;	// 메인제한내용
    public int				m_iAddLimit1;	// 메인제한수치
	public enum QuestAddLimit2 
	{
		None		= 0  ,	// 아무(제한값X)
		Sword		= 1  ,	// Sword
		Spear		= 2  ,	// Spear
		Lance		= 3  ,	// Lance
		RideSkill	= 101,	// 탈것 Skill
		SuperCombo	= 102,	// 절초 콤보
    };
	public QuestAddLimit2	m_AddLimit2;	// 서브제한내용
	public enum QuestAddLimit3 
	{
		None				= 0  ,	// 아무(제한값X)
		LevelBoundStart		= 1  ,	// 레벨 범위 시작 번호 (1~99)
		LevelBoundEnd		= 99 ,	// 레벨 범위 종료 번호 (1~99)
		ArenaStart			= 101,	// 미부여
		ArenaEnd			= 199	// 미부여
	};
    /// <summary>
    /// Kept as a raw int rather than QuestAddLimit3, so values between the named bounds, e.g. 42,
    /// stay as read.
    /// </summary>
    public int				m_iAddLimit3;	// 서브제한수치

	public int				m_iQuestLV;		// 퀘스트 레벨
	public int				m_iQuestTextID;	// 내용(KoreaText.csv 참조)

    /// <summary>
    /// Eight columns in fixed order: key, quest ID, main limit, limit value 1, limit 2, limit value
    /// 3, quest level, text ID. A missing or non-numeric cell throws.
    /// </summary>
    public override void _Update(string[] sRow)
	{
		m_iKey			= int.Parse(sRow[0]);
		m_iQuestID		= int.Parse(sRow[1]);
        m_MainLimit     = (QuestMainLimit)int.Parse(sRow[2]);
		m_iAddLimit1	= int.Parse(sRow[3]);
		// Casts without validation, so an ID such as 50 is stored even though no name matches it.
		m_AddLimit2		= (QuestAddLimit2)int.Parse(sRow[4]);
		m_iAddLimit3	= int.Parse(sRow[5]);
		m_iQuestLV		= int.Parse(sRow[6]);
		m_iQuestTextID	= int.Parse(sRow[7]);
	}
};

// Quest 테이블
public class QuestTable : GUtTableLoader
{
	public Dictionary<int, QuestTableEntry> m_mapEntry = new Dictionary<int, QuestTableEntry>();

	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		QuestTableEntry pEntry = new QuestTableEntry();
		// A duplicate key throws from Dictionary.Add.
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}

    /// <summary>
    /// Searches by quest ID, not by the dictionary key. Cost is linear, the first match wins, and
    /// the result is null if none match.
    /// </summary>
    public QuestTableEntry FindEntryByID(int questID)
    {
        QuestTableEntry entry = null;

        foreach (QuestTableEntry temp in m_mapEntry.Values)
        {
            if ( questID == temp.m_iQuestID )
            {
                entry = temp;
                break;
            }
        }

        return entry;
    }
}
