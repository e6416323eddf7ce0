/*
 * Tracks achievement and daily-quest progress, keeping all of it in MPlayerPrefab under keys such
 * as "Achievement<id>", "Quest_<id>" and "QuestID_<slot>". LoadAchievementFromPlayerPrefs must run
 * before the Check* methods. Each Check* method looks up the achievement table rows of one
 * AchievementType, turns the incoming counter into a percentage and marks rows done through
 * _AddEntry and _SetAchievementProgress. The quest half picks six daily quests at a fixed hour and
 * reads the "Daily_*" counters to score them. Newly reached achievements, quests, rewards and
 * level tips pile up in the public m_New* lists for other code to read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// One instance is meant to be current at a time; the shared tables come from CommonData, and every
/// persistent value goes through MPlayerPrefab, so several instances would still read and write the
/// same keys.
/// </summary>
public class AchievementCheck
{
	/// <summary>
	/// Achievements already completed (stored at 100). _AddEntry checks it by m_iKey so that an
	/// entry is not added or reported twice.
	/// </summary>
	private List<AchievementTableEntry> m_CurAchievementList = new List<AchievementTableEntry>();
	/// <summary>
	/// Maps achievement m_iID to its last known percent, with -1 meaning nothing stored yet. It is
	/// filled only by LoadAchievementFromPlayerPrefs, and _SetAchievementProgress ignores any ID
	/// missing from it, so progress updates do nothing until that load has run.
	/// </summary>
	private Dictionary<int,int> m_mapCurAchievementProgress = new Dictionary<int,int>();
	/// <summary>
	/// Achievements added by _AddEntry since the last ClearAllAchievement; this class only appends
	/// to it there.
	/// </summary>
	public List<AchievementTableEntry> m_NewAchievementList = new List<AchievementTableEntry>();
	/// <summary>
	/// Filled by _SetAchievementProgress when a tracked percent first climbs to 100, so it can
	/// differ from m_NewAchievementList, which _AddEntry fills on its own threshold check.
	/// </summary>
	public List<AchievementTableEntry> m_NewCompletedAchieventment = new List<AchievementTableEntry>();
	
	/// <summary>
	/// Quests of the current daily set whose stored progress is at least 100; used by
	/// _AddQuestEntry to keep a quest from being rewarded twice.
	/// </summary>
	private List<QuestTableEntry> m_CurCompletedQuestList = new List<QuestTableEntry>();
	/// <summary>
	/// The quests that _AddQuestEntry has newly completed. Nothing in this class clears this list.
	/// </summary>
	public List<QuestTableEntry> m_NewCompletedQuestList = new List<QuestTableEntry>();
	/// <summary>
	/// Reward rows matching the quests in m_NewCompletedQuestList. No row is added when the reward
	/// lookup fails, so the two lists can differ in length.
	/// </summary>
	public List<QuestRewardTableEntry> m_NewQuestRewardList = new List<QuestRewardTableEntry>();
	
	/// <summary>
	/// Level tips gathered by CheckLevelTip. This class only ever appends to it.
	/// </summary>
	public List<LevelTipTableEntry> m_NewLevelTipList = new List<LevelTipTableEntry>();
	
	/// <summary>
	/// Assigned in the constructor, so it holds whichever instance was built last.
	/// </summary>
	public static AchievementCheck Instance;
	
	public AchievementCheck()
	{
		Instance = this;
	}
	
	/// <summary>
	/// Number of quests in the current daily set counted as complete. It reflects the last
	/// LoadCompletedQuestFromPlayerPrefs call plus any quests that _AddQuestEntry has added since.
	/// </summary>
	public int		CompletedQuestSize
	{
		get
		{
			return m_CurCompletedQuestList.Count;
		}
	}
	
	/// <summary>
	/// Deletes every stored achievement percent and empties the current and new lists.
	/// m_mapCurAchievementProgress is left unchanged. Because the keys are gone, a later
	/// LoadAchievementFromPlayerPrefs sets every entry in it back to -1.
	/// </summary>
	public void ClearAllAchievement()
	{
		foreach(AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			MPlayerPrefab.DeleteKey("Achievement" + entry.m_iID);
		}
		
		m_CurAchievementList.Clear();
		
		m_NewAchievementList.Clear();
		m_NewCompletedAchieventment.Clear();
	}
	
	public void LoadAchievementFromPlayerPrefs()
	{
		LoadAchievementFromPlayerPrefs(m_CurAchievementList, m_mapCurAchievementProgress);
	}
	
	/// <summary>
	/// Rebuilds both collections from storage: the list gets only entries stored at exactly 100,
	/// and the map gets every table entry's percent. Passing null for progress skips the map.
	/// </summary>
	public static void LoadAchievementFromPlayerPrefs(List<AchievementTableEntry> list, Dictionary<int,int> progress)
	{
		list.Clear();
		
		if ( progress != null )
			progress.Clear();
		
		foreach(AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			string s = "Achievement" + entry.m_iID;
			// -1 is the default for an achievement that has never been written, so it stays apart
			// from a real 0 percent.
			int percent = MPlayerPrefab.GetInt(s, -1);
			if ( progress != null )
				progress.Add(entry.m_iID, percent);
			
			if ( percent == 100 )
				list.Add(entry);
		}
	}
	
	/// <summary>
	/// The inverse of the completed list: every entry whose stored value is not 100, including
	/// those never stored (-1).
	/// </summary>
	public static void LoadUncompletedAchievementFromPlayerPrefs(List<AchievementTableEntry> list)
	{
		list.Clear();
		
		foreach(AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			int percent = MPlayerPrefab.GetInt("Achievement" + entry.m_iID, -1);
			
			if ( percent != 100 )
				list.Add(entry);
			
		}
	}
	
	/// <summary>
	/// Sends every stored percent, complete or not, skipping only unstored ones. Unlike the
	/// instance variant below, it does not check the Game Center login itself.
	/// </summary>
	public static void UpdateAllAchievementToGameCenter()
	{
		foreach(AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			int percent = MPlayerPrefab.GetInt("Achievement" + entry.m_iID, -1);
			if ( percent != -1 )
				ServerInterface.ReportAchievementProgress("AK" + entry.m_iID, percent);
		}
		
		// 這個成就無法用quest來判斷，所以直接給它100 %
		int orochiAmount = MPlayerPrefab.GetInt("Level_1_Onslaught", 0);
		// The counter has to be at least 6 before this achievement is reported as 100.
		if(orochiAmount > 5){
			ServerInterface.ReportAchievementProgress("AK"+25025, 100);
		}
	}
	
	/// <summary>
	/// Returns at once when not logged in. Otherwise it reports only partial progress: entries at
	/// -1 or 100 are skipped, so completed ones are left to _AddEntry and
	/// UpdateAllAchievementToGameCenter.
	/// </summary>
	public void UpdateAllUnfinishedAchievementToGameCenter()
	{
		if (!IGameCenter.IsLoggedInGameCenter)
			return;
		
		foreach(AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
		{
			int percent = MPlayerPrefab.GetInt("Achievement" + entry.m_iID, -1);
			if ( percent != -1 && percent != 100 )
				ServerInterface.ReportAchievementProgress("AK" + entry.m_iID, percent);
		}
		
		// 這個成就無法用quest來判斷，所以直接給它100 %
		int orochiAmount = MPlayerPrefab.GetInt("Level_1_Onslaught", 0);
		if(orochiAmount > 5){
			ServerInterface.ReportAchievementProgress("AK"+25025, 100);
		}

	}
	
	/// <summary>
	/// Linear scan of m_CurAchievementList comparing m_iKey, not m_iID. Two table rows that share a
	/// key therefore count as the same achievement.
	/// </summary>
	private bool _FindKeyInCurrentList(int key)
	{
		bool find = false;
		foreach(AchievementTableEntry entry in m_CurAchievementList)
		{
			if ( entry.m_iKey == key )
			{
				find = true;
				break;
			}
		}
		
		return find;
	}
	
	/// <summary>
	/// Completes an achievement at most once per key. It adds the entry to both lists, writes 100
	/// to storage and reports to Game Center when logged in. It does not touch
	/// m_mapCurAchievementProgress; the Check* methods do that through _SetAchievementProgress.
	/// </summary>
	private void _AddEntry(AchievementTableEntry entry)
	{
		if ( _FindKeyInCurrentList(entry.m_iKey) == false )
		{
			m_CurAchievementList.Add(entry);
			m_NewAchievementList.Add(entry);
			
			//儲存到PlayerPrefs
			MPlayerPrefab.SetInt("Achievement" + entry.m_iID, 100);

			// 儲存到Gamecenter
			if(IGameCenter.IsLoggedInGameCenter)
				ServerInterface.ReportAchievementProgress("AK" + entry.m_iID, 100);
		}
	}
	
	/// <summary>
	/// Reassigns the daily quests when the most recent reset boundary is later than the saved reset
	/// time. The last level is read from "PC_Lv", with 1 as the default.
	/// </summary>
	public static void ReassignQuestIfNecessary()
	{
		//任務時間reset
		DateTime dt = DateTime.Now;   
        
		// The saved value is written by ReassignQuest with DateTime.Now.ToString(), so it is
		// parsed in the same culture format. The default parses to the minimum date, so a first
		// run always reassigns.
		DateTime LastResetTime = DateTime.Parse(MPlayerPrefab.GetString("Quest_LastResetTime", "1/1/0001"));		
        
		// Today's boundary at hour iQuestResetTime, i.e. 04:00.
		DateTime resetTime = new DateTime(dt.Year, dt.Month, dt.Day,iQuestResetTime,0,0);
		// Before 04:00 the boundary that applies is yesterday's. Example: at 02:30 on the 10th the
		// boundary is the 9th at 04:00, so a last reset at 03:00 on the 9th triggers reassignment,
		// but one at 05:00 on the 9th does not.
		if ( resetTime > DateTime.Now )
		    resetTime = resetTime.AddDays(-1);
        
		if ( resetTime > LastResetTime )
			ReassignQuest(MPlayerPrefab.GetInt("PC_Lv", 1));
		
	}
	
	public static void ReassignQuest(CMainPlayer player)
	{
		ReassignQuest(player.LV);
	}
	
	/// <summary>
	/// Chooses six quests, avoiding ones picked in earlier rounds until the whole table has been
	/// used. It then stores their IDs in slots "QuestID_1" onward and resets all quest progress and
	/// daily counters.
	/// </summary>
	public static void ReassignQuest(int iPlayerLevel)
	{
		int questAmount = 6;
		
		//6個Daily Quest
		if ( CommonData.ReadyToUse == false || CommonData.m_pQuestTable.m_iNum < questAmount )
			return;
		
		// The daily counters are wiped before the new set is written, so progress from the old set
		// cannot count toward the new quests.
		ClearAllQuestPlayerPrefs();
		
		List<QuestTableEntry> list = new List<QuestTableEntry>();
		// Copies the table into an indexable list and deletes every quest's "Quest_<id>" progress,
		// so no quest carries completion over.
		foreach(QuestTableEntry entry in CommonData.m_pQuestTable.m_mapEntry.Values)
		{
			list.Add(entry);
			MPlayerPrefab.DeleteKey("Quest_" + entry.m_iQuestID);
		}
		
		// Holds indexes into list, not quest IDs. Slots are later numbered in the order the picks
		// succeed.
		List<int> ansList = new List<int>();
		
		for (int i = 0; i < questAmount; i++)
		{
			bool done = false;
			int index = 0;
			int forcedFindIndex = 0;
			// Repeats until it finds a quest whose "Quest_IsAssigned" flag is clear, or until the
			// sequential scan runs past the end of the list.
			while ( !done )
			{
				done = true;
				
				// While fewer than 75% of the quests have been used this round, picks at random.
				// After that it scans from the start, because random picks would mostly hit used
				// quests. Example: with 20 quests, random picking lasts while the used count is
				// below 15.
				if ( MPlayerPrefab.GetInt("Quest_AssignedSize", 0) < 0.75f * list.Count )
				{
					index = (int) (UnityEngine.Random.value * (list.Count - 1));
				}
				else
				{
					//強制從頭開始找到還沒指派到的任務
					index = forcedFindIndex;
					// Each retry in scan mode moves one index forward, so the scan visits each
					// index at most once per slot.
					++forcedFindIndex;
				}
				
				// Only the sequential scan can get here, after every remaining index is used. The
				// slot is then skipped, and the set may end up with fewer than six quests.
				if ( list.Count <= index )
				{
					Debug.Log("Quest out of range:" + index);
					done = false;
					index = -1;
					break;
				}
				int id = list[index].m_iQuestID;
				// A quest is already used in this round, so done is cleared and the loop picks
				// again.
				if ( MPlayerPrefab.GetInt("Quest_IsAssigned" + id, 0) != 0 )
				{
					//若有重複的話...再找一次亂數
					done = false;
				}
			}
			
			if ( index < 0 )
				continue;
			
			MPlayerPrefab.SetInt("Quest_IsAssigned" + list[index].m_iQuestID, 1);
			
			// The used count drives both the 75% switch above and the round reset below.
			MPlayerPrefab.SetInt("Quest_AssignedSize", MPlayerPrefab.GetInt("Quest_AssignedSize", 0)+1);
			
			ansList.Add(index);
			
			// Once every quest has been used, all flags and the count are cleared. The next pick,
			// even within the same call, starts a fresh round, so a quest may appear twice in one
			// set after a wrap.
			if ( MPlayerPrefab.GetInt("Quest_AssignedSize") >= list.Count )
			{
				//都轉過一輪了，reset assign flag
				for ( int j = 0 ; j < list.Count ; ++j )
				{
					MPlayerPrefab.SetInt("Quest_IsAssigned" + list[j].m_iQuestID, 0);
				}
				MPlayerPrefab.SetInt("Quest_AssignedSize", 0);
			}
			
		}
		
		// Slot numbers are 1-based, matching the 1..6 loops in the load and update methods.
		for ( int i = 0 ; i < ansList.Count ; ++i )
		{
			MPlayerPrefab.SetInt("QuestID_" + (i+1), list[ansList[i]].m_iQuestID);
		}
		// Stores the level and the time of assignment; the saved time is what
		// ReassignQuestIfNecessary compares against.
		MPlayerPrefab.SetInt("Quest_PlayerLV", iPlayerLevel);
		MPlayerPrefab.SetString("Quest_LastResetTime", DateTime.Now.ToString());
	}
	
	/// <summary>
	/// Deletes the unsuffixed daily counters and the suffixed ones the quest update methods read.
	/// </summary>
	public static void ClearAllQuestPlayerPrefs()
	{
		MPlayerPrefab.DeleteKey("Daily_Sword_kill");
		MPlayerPrefab.DeleteKey("Daily_Spear_kill");
		MPlayerPrefab.DeleteKey("Daily_Lance_kill");
		MPlayerPrefab.DeleteKey("Daily_Skill_kill");
		MPlayerPrefab.DeleteKey("Daily_RushSkill_kill");
		MPlayerPrefab.DeleteKey("Daily_Total_Kill");
		MPlayerPrefab.DeleteKey("Daily_Combo");
		MPlayerPrefab.DeleteKey("Daily_SwordCombo");
		MPlayerPrefab.DeleteKey("Daily_SpearCombo");
		MPlayerPrefab.DeleteKey("Daily_LanceCombo");
		MPlayerPrefab.DeleteKey("Daily_Perfect_Count");
		
		// Covers suffixes 0..99 and 10000..10099, the quest_key values that the update methods
		// derive from m_iAddLimit3. For example, 7 stays 7 and 105 becomes 10005.
		for(int i=0; i<100; ++i){
			int lv_code = 10000 + i;
			MPlayerPrefab.DeleteKey("Daily_Gold_" + i);
			MPlayerPrefab.DeleteKey("Daily_Gold_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Sword_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Sword_kill_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Spear_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Spear_kill_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Lance_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Lance_kill_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Skill_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Skill_kill_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_RushSkill_kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_RushSkill_kill_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Total_Kill_" + i);
			MPlayerPrefab.DeleteKey("Daily_Total_Kill_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Combo_" + i);
			MPlayerPrefab.DeleteKey("Daily_Combo_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_SwordCombo_" + i);
			MPlayerPrefab.DeleteKey("Daily_SwordCombo_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_SpearCombo_" + i);
			MPlayerPrefab.DeleteKey("Daily_SpearCombo_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_LanceCombo_" + i);
			MPlayerPrefab.DeleteKey("Daily_LanceCombo_" + lv_code);
			MPlayerPrefab.DeleteKey("Daily_Perfect_Count_" + i);
			MPlayerPrefab.DeleteKey("Daily_Perfect_Count_" + lv_code);
		}
	}
	
	/// <summary>
	/// Clears only the per-quest "used" flags. "Quest_AssignedSize" is left alone, so the 75%
	/// switch in ReassignQuest still sees the old count.
	/// </summary>
	public static void ClearAssignedQuest()
	{
		foreach(QuestTableEntry entry in CommonData.m_pQuestTable.m_mapEntry.Values)
		{
			MPlayerPrefab.DeleteKey("Quest_IsAssigned" + entry.m_iQuestID);
		}
	}
	
	public void LoadCompletedQuestFromPlayerPrefs()
	{
		LoadCompletedQuestFromPlayerPrefs(m_CurCompletedQuestList);		
	}
	
	/// <summary>
	/// Rebuilds the list from the six slots: an empty slot (-1), progress below 100 or an ID not in
	/// the table is skipped. Stored progress can be above 100, and that still counts as complete.
	/// </summary>
	public static void LoadCompletedQuestFromPlayerPrefs(List<QuestTableEntry> list)
	{
		list.Clear();
		
		for ( int i = 1 ; i <= 6 ; ++i )
		{
			int id = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			
			if ( id < 0 )
				continue;
			
			int complete = MPlayerPrefab.GetInt("Quest_" + id, 0);
			
			if ( complete >= 100 )
			{
				//completed
				QuestTableEntry entry = CommonData.m_pQuestTable.FindEntryByID(id);
				
				if ( entry != null )
					list.Add(entry);
			}
		}
	}
	
	/// <summary>
	/// Linear scan of m_CurCompletedQuestList by quest ID; this is what keeps _AddQuestEntry from
	/// completing a quest twice.
	/// </summary>
	private bool _FindQuestIDInCurrentList(int questID)
	{
		bool find = false;
		foreach(QuestTableEntry entry in m_CurCompletedQuestList)
		{
			if ( entry.m_iQuestID == questID )
			{
				find = true;
				break;
			}
		}
		
		return find;
	}
	
	/// <summary>
	/// Records a newly completed quest and queues its reward. The reward is chosen by both the
	/// player's level and the quest's level, so the same quest can give different rewards at
	/// different player levels.
	/// </summary>
	private void _AddQuestEntry(int playerLV, QuestTableEntry entry)
	{
		if ( _FindQuestIDInCurrentList(entry.m_iQuestID) == false )
		{
			m_CurCompletedQuestList.Add(entry);
			m_NewCompletedQuestList.Add(entry);
			
			QuestRewardTableEntry rewardEntry = CommonData.m_pQuestRewardTable.FindEntryByLV(playerLV, entry.m_iQuestLV);
			if ( rewardEntry != null )
			{
				m_NewQuestRewardList.Add(rewardEntry);
			}
			else
			{
				Debug.Log("ERROR:Unknow quest reward_PCLV_" + playerLV + "_QuestLV_" + entry.m_iQuestLV);
			}
		}
	}
	
	/// <summary>
	/// key is the achievement ID and table_key is the achievement table key used to fetch the
	/// entry. Out-of-range values are clamped to 0..100. Progress only rises: a value at or below
	/// the stored one is ignored. A 0 still replaces an unstored -1 and is saved, which then makes
	/// the entry reportable.
	/// </summary>
	private void _SetAchievementProgress(int key, int percent, int table_key)
	{
		if ( m_mapCurAchievementProgress.ContainsKey(key) == false )
			return;
		
		percent = Mathf.Clamp(percent, 0, 100);
		
		if ( percent <= m_mapCurAchievementProgress[key] )
			return;
		
		m_mapCurAchievementProgress[key] = percent;
		// Fires only on the update that first reaches 100, since a later 100 is not greater than
		// the stored value and returns early.
		if ( percent == 100 && CommonData.m_pAchievementTable.m_mapEntry.ContainsKey(table_key) )
		{
			m_NewCompletedAchieventment.Add(CommonData.m_pAchievementTable.m_mapEntry[table_key]);
		}
		
		MPlayerPrefab.SetInt("Achievement" + key, percent);
	}
	
	/// <summary>
	/// Pattern shared by the amount checks below. _AddEntry runs first and does not update the map,
	/// so _SetAchievementProgress still sees the old value and records the first 100. Example: 37
	/// swords against a target of 50 gives 3700 / 50 = 74 by integer division; 60 swords gives 120,
	/// clamped to 100.
	/// </summary>
	public void CheckPlayerSwordAmount(int playerSwordAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SwordAmount, list);

		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSwordAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSwordAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerSpearAmount(int playerSpearAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SpearAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSpearAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSpearAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerLanceAmount(int playerLanceAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.LanceAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerLanceAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerLanceAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerSwordKillAmount(int playerSwordKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SwordKillAmount, list);

		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSwordKillAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSwordKillAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerSpearKillAmount(int playerSpearKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SpearKillAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSpearKillAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSpearKillAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerLanceKillAmount(int playerLanceKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.LanceKillAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerLanceKillAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerLanceKillAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	/// <summary>
	/// Match-type check: only the row whose m_iArg1 equals the suit ID is set to 100. For the other
	/// rows 0 is passed, which records a 0 only if nothing was stored before.
	/// </summary>
	public void CheckPlayerSuit(int suitID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.Suit, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( suitID == entry.m_iArg1 )
			{
				_SetAchievementProgress(entry.m_iID, 100, entry.m_iKey);
				_AddEntry(entry);
			}
			else
			{
				_SetAchievementProgress(entry.m_iID, 0, entry.m_iKey);
			}
		}
	}

	/// <summary>
	/// Same match rule as CheckPlayerSuit, applied to BackSuit rows and an item ID.
	/// </summary>
	public void CheckPlayerBackSuit(int itemID)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.BackSuit, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( itemID == entry.m_iArg1 )
			{
				_SetAchievementProgress(entry.m_iID, 100, entry.m_iKey);
				_AddEntry(entry);
			}
			else
			{
				_SetAchievementProgress(entry.m_iID, 0, entry.m_iKey);
			}
		}
	}

	
	public void CheckPlayerSuitAmount(int suitAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SuitAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( suitAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = suitAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerRideAmount(int playerRideAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RideAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerRideAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerRideAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	/// <summary>
	/// Besides the level achievements, it also gathers level tips for the same level.
	/// </summary>
	public void CheckPlayerLevel(int playerLevel)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.PlayerLevel, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerLevel >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerLevel * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}

		CheckLevelTip(playerLevel);
	}
	
	public void CheckPlayerPerfectClearLevelAmount(int playerPerfectClearLevelAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.PerfectClearLevelAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerPerfectClearLevelAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerPerfectClearLevelAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	/// <summary>
	/// Match-type check: only the row whose m_iArg1 equals the cleared level gets 100.
	/// </summary>
	public void CheckPlayerLevelClear(int level)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.LevelClear, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( level == entry.m_iArg1 )
			{
				_SetAchievementProgress(entry.m_iID, 100, entry.m_iKey);
				_AddEntry(entry);
			}
			else
			{
				_SetAchievementProgress(entry.m_iID, 0, entry.m_iKey);
			}
		}
	}
	
	public void CheckPlayerClearWaveAmountOnecePlay(int playerClearWaveAmountOnecePlay)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.ClearWaveAmountOnecePlay, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerClearWaveAmountOnecePlay >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerClearWaveAmountOnecePlay * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerSilverAmount(int playerSilverAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SilverAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSilverAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSilverAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerComboAmount(int playerComboAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.ComboAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerComboAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerComboAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerSuperComboKillAmount(int playerSuperComboKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SuperComboKillAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSuperComboKillAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSuperComboKillAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerRiderKillAmount(int playerRiderKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RiderKillAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerRiderKillAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerRiderKillAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerRideSkillKillAmount(int playerRideSkillKillAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.RideSkillKillAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerRideSkillKillAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerRideSkillKillAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerLowHPComboAmount(int playerLowHPComboAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.LowHPComboAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerLowHPComboAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerLowHPComboAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	/// <summary>
	/// Unlike the amount checks this one is reversed: an HP at or below m_iArg1 completes the row.
	/// Example: with m_iArg1 = 10, HP 8 completes and HP 25 records 0.
	/// </summary>
	public void CheckPlayerHP(int playerHP)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.PlayerHP, list);

		foreach(AchievementTableEntry entry in list)
		{
			if ( playerHP <= entry.m_iArg1 )
			{
				_SetAchievementProgress(entry.m_iID, 100, entry.m_iKey);
				_AddEntry(entry);
			}
			else
			{
				_SetAchievementProgress(entry.m_iID, 0, entry.m_iKey);
			}
		}
	}
	
	public void CheckPlayerKillNPCAmount(int playerKillNPCAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.KillNPCAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerKillNPCAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerKillNPCAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerKillOrzAmount(int playerKillOrzAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.KillOrzAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerKillOrzAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerKillOrzAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}

	public void CheckPlayerKillDinosaurAmount(int playerKillOrzAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.KillDinosaurAmont, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerKillOrzAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerKillOrzAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	/// <summary>
	/// Rows whose m_iArg2 differs from npcType are skipped entirely, so a call only advances the
	/// rows for that NPC type.
	/// </summary>
	public void CheckPlayerKillTypeNPCAmount(int playerKillTypeNPCAmount, int npcType)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.KillTypeNPCAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( entry.m_iArg2 != npcType )
				continue;
			
			if ( playerKillTypeNPCAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerKillTypeNPCAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}
	
	public void CheckPlayerFriendAmount(int playerFriendAmount)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.FriendAmount, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerFriendAmount >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerFriendAmount * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}
	}

	public void CheckPlayerSendFriendship(int playerSendFriendship)
	{
		List<AchievementTableEntry> list = new List<AchievementTableEntry>();
		CommonData.m_pAchievementTable.FindEntryByType(AchievementType.SendFriendship, list);
		
		foreach(AchievementTableEntry entry in list)
		{
			if ( playerSendFriendship >= entry.m_iArg1 )
			{
				_AddEntry(entry);
			}
			
			int p = playerSendFriendship * 100 / entry.m_iArg1;
			_SetAchievementProgress(entry.m_iID, p, entry.m_iKey);
		}

	}

	
	/// <summary>
	/// Writes the whole progress map back, including -1 for untouched entries, which reads back the
	/// same as a missing key.
	/// </summary>
	public void SaveAchievementPercent()
	{
		foreach(KeyValuePair<int,int> pair in m_mapCurAchievementProgress)
		{
			MPlayerPrefab.SetInt("Achievement" + pair.Key, pair.Value);
		}
	}
	
	/// <summary>
	/// For each assigned quest of the kill type, picks the daily counter given by the weapon or
	/// skill in m_AddLimit2, divides it by the target m_iAddLimit1 and stores the percent.
	/// </summary>
	public void UpdateQuestKillMonster(int playerLV)
	{
		for ( int i = 1 ; i <= 6 ; ++i )
		{
			int id = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			
			if ( id < 0 )
				continue;
			
			float percent = 0;
			
			QuestTableEntry entry = CommonData.m_pQuestTable.FindEntryByID(id);
			if ( entry == null )
				continue;
			
			if ( entry.m_MainLimit != QuestTableEntry.QuestMainLimit.KillNPCAmount )
				continue;
			
			// Maps m_iAddLimit3 to the counter suffix: above 100 it becomes the last two digits
			// plus 10000, otherwise it is used as is. Example: 105 gives 10005, and 7 gives 7.
			int quest_key = 0;
			if(entry.m_iAddLimit3 > 100){
				quest_key = entry.m_iAddLimit3%100 + 10000;
			}else{
				quest_key = entry.m_iAddLimit3;
			}
			// An m_iAddLimit3 of 0 selects the unsuffixed counter. A weapon value not listed here
			// leaves percent at 0.
			if ( entry.m_AddLimit2 != QuestTableEntry.QuestAddLimit2.None )
			{
				if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Sword )
				{
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_Sword_kill_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_Sword_kill", 0) / (float)entry.m_iAddLimit1;
					}
				}
				else if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Spear )
				{
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_Spear_kill_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_Spear_kill", 0) / (float)entry.m_iAddLimit1;
					}
				}
				else if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Lance )
				{
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_Lance_kill_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_Lance_kill", 0) / (float)entry.m_iAddLimit1;
					}
				}
				else if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.RideSkill )
				{
					
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_RushSkill_kill_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_RushSkill_kill", 0) / (float)entry.m_iAddLimit1;
					}
				}
				else if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.SuperCombo )
				{
					
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_Skill_kill_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_Skill_kill", 0) / (float)entry.m_iAddLimit1;
					}
				}
			}
			else
			{
				
				if(entry.m_iAddLimit3 != 0){
					percent = (float)MPlayerPrefab.GetInt("Daily_Total_Kill_" + quest_key, 0) / (float)entry.m_iAddLimit1;
				}else{
					percent = (float)MPlayerPrefab.GetInt("Daily_Total_Kill", 0) / (float)entry.m_iAddLimit1;
				}
			}
			
			
			// Completion is checked before the percent is written. Example: 30 kills against a
			// target of 40 gives 0.75 and stores 75; 50 kills gives 1.25, completes the quest and
			// stores 125.
			if ( percent >= 1.0f )
				_AddQuestEntry(playerLV, entry);
			
			MPlayerPrefab.SetInt("Quest_" + id, (int)(percent*100));
		}
	}
	
	/// <summary>
	/// Same flow as UpdateQuestKillMonster, for combo quests; there are only Sword, Spear and Lance
	/// variants, and any other weapon value leaves percent at 0.
	/// </summary>
	public void UpdateQuestCombo(int playerLV)
	{
		for ( int i = 1 ; i <= 6 ; ++i )
		{
			int id = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			
			if ( id < 0 )
				continue;
			
			float percent = 0;
			
			QuestTableEntry entry = CommonData.m_pQuestTable.FindEntryByID(id);
			if ( entry == null )
				continue;
			
			if ( entry.m_MainLimit != QuestTableEntry.QuestMainLimit.ComboAmount )
				continue;

			int quest_key = 0;
			if(entry.m_iAddLimit3 > 100){
				quest_key = entry.m_iAddLimit3%100 + 10000;
			}else{
				quest_key = entry.m_iAddLimit3;
			}
			if ( entry.m_AddLimit2 != QuestTableEntry.QuestAddLimit2.None )
			{
				if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Sword )
				{
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_SwordCombo_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_SwordCombo", 0) / (float)entry.m_iAddLimit1;
					}
				}
				else if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Spear )
				{
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_SpearCombo_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_SpearCombo", 0) / (float)entry.m_iAddLimit1;
					}
				}
				else if ( entry.m_AddLimit2 == QuestTableEntry.QuestAddLimit2.Lance )
				{
					if(entry.m_iAddLimit3 != 0){
						percent = (float)MPlayerPrefab.GetInt("Daily_LanceCombo_" + quest_key, 0) / (float)entry.m_iAddLimit1;
					}else{
						percent = (float)MPlayerPrefab.GetInt("Daily_LanceCombo", 0) / (float)entry.m_iAddLimit1;
					}
				}
			}
			else
			{
				if(entry.m_iAddLimit3 != 0){
					percent = (float)MPlayerPrefab.GetInt("Daily_Combo_" + quest_key, 0) / (float)entry.m_iAddLimit1;
				}else{
					percent = (float)MPlayerPrefab.GetInt("Daily_Combo", 0) / (float)entry.m_iAddLimit1;
				}
			}
			
			
			if ( percent >= 1.0f )
				_AddQuestEntry(playerLV, entry);
			
			MPlayerPrefab.SetInt("Quest_" + id, (int)(percent*100));
		}
		
	}
	
	/// <summary>
	/// Perfect-clear quests have no weapon variant; only m_iAddLimit3 decides between the suffixed
	/// and unsuffixed counter.
	/// </summary>
	public void UpdateQuestPerfectClear(int playerLV)
	{
		for ( int i = 1 ; i <= 6 ; ++i )
		{
			int id = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			
			if ( id < 0 )
				continue;
			
			float percent = 0;
			
			QuestTableEntry entry = CommonData.m_pQuestTable.FindEntryByID(id);
			if ( entry == null )
				continue;
			
			if ( entry.m_MainLimit != QuestTableEntry.QuestMainLimit.PerfectClearAmount )
				continue;
			
			int quest_key = 0;
			if(entry.m_iAddLimit3 > 100){
				quest_key = entry.m_iAddLimit3%100 + 10000;
			}else{
				quest_key = entry.m_iAddLimit3;
			}
			if(entry.m_iAddLimit3 != 0){
				percent = (float)MPlayerPrefab.GetInt("Daily_Perfect_Count_" + quest_key, 0) / (float)entry.m_iAddLimit1;
			}else{
				percent = (float)MPlayerPrefab.GetInt("Daily_Perfect_Count", 0) / (float)entry.m_iAddLimit1;
			}
			
			
			if ( percent >= 1.0f )
				_AddQuestEntry(playerLV, entry);
			
			MPlayerPrefab.SetInt("Quest_" + id, (int)(percent*100));
		}
	}
	
	
	/// <summary>
	/// Gold quests always read a suffixed counter; an m_iAddLimit3 of 0 reads "Daily_Gold_0", which
	/// ClearAllQuestPlayerPrefs also deletes.
	/// </summary>
	public void UpdateQuestGold(int playerLV)
	{
		for ( int i = 1 ; i <= 6 ; ++i )
		{
			int id = MPlayerPrefab.GetInt("QuestID_" + i, -1);
			
			if ( id < 0 )
				continue;
			
			float percent = 0;
			
			QuestTableEntry entry = CommonData.m_pQuestTable.FindEntryByID(id);
			if ( entry == null )
				continue;
			
			if ( entry.m_MainLimit != QuestTableEntry.QuestMainLimit.Gold )
				continue;
			
			int quest_key = 0;
			if(entry.m_iAddLimit3 > 100){
				quest_key = entry.m_iAddLimit3%100 + 10000;
			}else{
				quest_key = entry.m_iAddLimit3;
			}
			percent = (float)MPlayerPrefab.GetInt("Daily_Gold_" + quest_key, 0) / (float)entry.m_iAddLimit1;
			
			if ( percent >= 1.0f )
				_AddQuestEntry(playerLV, entry);
			
			MPlayerPrefab.SetInt("Quest_" + id, (int)(percent*100));
		}
	}

	/// <summary>
	/// Hour of day (0-23) passed to the DateTime constructor in ReassignQuestIfNecessary.
	/// </summary>
	private static int iQuestResetTime = 4;
	
	/// <summary>
	/// Appends every tip the table returns for this level. Earlier entries are not checked, so
	/// calling it twice for the same level appends the tips twice.
	/// </summary>
	public void CheckLevelTip(int playerLevel)
	{
		List<LevelTipTableEntry> list = new List<LevelTipTableEntry>();
		CommonData.m_pLevelTipTable.FindEntryByPlayerLevel(playerLevel, list);
		
		foreach(LevelTipTableEntry entry in list)
		{
			m_NewLevelTipList.Add(entry);
		}
	}
}
