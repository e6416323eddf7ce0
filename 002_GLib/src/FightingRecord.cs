/*
 * Holds one battle's settings and running tallies on a component. Reset restores the defaults:
 * level, onslaught and wave counters start at 1, PC mode at 2, reward rate at 1, every reward and
 * counter at 0, and the kill map and influence list are emptied.
 */
using UnityEngine;
using System.Collections.Generic;

public class FightingRecord : MonoBehaviour {
	
	public bool bComeBack;
	public int iPC_Mode;
	public bool bArena;
	public int iScene_Level;
	public int iScene_StartOnslaught;
	public int iScene_Onslaught;
	public int iScene_StartWave;
	public int iScene_Wave;
	public string sScene_Page;
	public string sScene_Name;
	public float fRewardRate;
	
	public Dictionary<int,int>	mapKillMonster = new Dictionary<int,int>();		// <DefID,Count>
	public int					iSilver;
	public int					iGold;
	public int					iExp;
	public int					iFriendExp;
	public int					iFriendPoint;
	public int					iScore;
	public int					iPerfect;
	public int					iMaxComboValue;
	public int					iKillMonsterCount;
	public List<InfluenceUnit>	m_vInfluenceManager = new List<InfluenceUnit>(); // 战役过程中的影响信息总表 
	
	public void Reset()
	{
		bComeBack = false;
		iPC_Mode = 2;
		bArena = false;
		iScene_Level = 1;
		iScene_StartOnslaught = 1;
		iScene_Onslaught = 1;
		iScene_StartWave = 1;
		iScene_Wave = 1;
		sScene_Page = string.Empty;
		sScene_Name = string.Empty;
		fRewardRate = 1.0f;
		
		iSilver = 0;
		iGold = 0;
		iExp = 0;
		iFriendExp = 0;
		iFriendPoint = 0;
		iScore = 0;
		iPerfect = 0;
		iMaxComboValue = 0;
		iKillMonsterCount = 0;
		// Clear empties the existing collections rather than replacing them, so anything holding a
		// reference to them sees them emptied too.
		mapKillMonster.Clear();
		m_vInfluenceManager.Clear();
	}
	
}
