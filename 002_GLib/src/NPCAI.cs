/*
 * Runs the per-tick combat AI for one character, whose role comes from its CCharacterAttr:
 * monster, friend, PvP enemy or player-controlled PC. Init must succeed before the first
 * FixedUpdate. It resolves the controller, the AI, state and summon table entries for an AI id and
 * the animation and walker components for the role, then picks a first behaviour. Each tick
 * applies HP- and distance-triggered stat changes and timed summons, then either counts down a
 * cooldown or, with the target in range, steps through the current behaviour's action list. When
 * the list runs out or the cooldown ends, _ChangeAIBehavior picks a new behaviour, recomputes the
 * attack range and retargets. Animation events send hits through OnAttackFlush, and hurt messages
 * to this object can force a behaviour change.
 */
using UnityEngine;
using System.Collections.Generic;

public class NPCAI : MonoBehaviour
{
	private MainController pMainController; //主控制物件
	private AIBehaviorTable pAIBehaviorTable; //AI行為表
	private GameObject pTarget; //目標
	private CCharacterAttr pTargetAttr; //目標屬性
	private CCharacterAttr pAttr; //我的屬性
	private NPCAnimation pNPCAnime; //動作物件(NPC)
	private NPCWalkAround pNPCWalkAround;
	private SuperCharAnimation pCharAnime; //動作物件(PC)
	private SuperCharAnimationOnlyHuman pDriverAnime; //AI動作模式	
	private AIEntry pAIEntry; //AI條目
	private AIBehaviorEntry pCurrentBehavior; //目前行為
	/// <summary>
	/// Index into pCurrentBehavior.m_vAction; _StartCDTime sets it to the list's Count to mark the
	/// list finished, and for friend, PvP and PC normal attacks it follows the animation's
	/// atkSeqNow instead of counting up.
	/// </summary>
	private int iCurrentAction; //目前行為的動作段數
	/// <summary>
	/// Compared squared against target distance; _ComputerAttackRange recomputes it and clamps it
	/// to 0.1..10, and it is set to 1 when a behaviour has no actions.
	/// </summary>
	private float fAttackRange = 0.4f; //攻擊範圍
	/// <summary>
	/// Sum of the AI entry's wait time and the current behaviour's CD time, set in
	/// _ChangeAIBehavior.
	/// </summary>
	private float fTotalCDTime; //總CD時間
	private float fCDTimePass; //已經經過CD時間
	/// <summary>
	/// Grows only while no action has run yet; past 3 seconds the behaviour is replaced, so an
	/// unreachable target cannot hold one behaviour forever.
	/// </summary>
	private float fAIExecuteTime; //AI執行時間
	private bool bCDTime; //目前是否在CD時間
	/// <summary>
	/// One AIState per valid state id of the AI entry; its m_bDoing flag makes each stat change
	/// apply once when its condition starts to hold and revert once when it stops.
	/// </summary>
	private List<AIState> vAIStateChange = new List<AIState>(); //狀態改變條目
	/// <summary>
	/// Leash distance from the player for friends; it starts at 1 and LockTarget overwrites it from
	/// misc entry 10003, parameter 3, times 0.0001.
	/// </summary>
	private float fComeBackDistance = 1f;

	/// <summary>
	/// Grows each tick for friend, PC and PvP roles; once above 10 seconds, the next behaviour
	/// change may swap the weapon, which resets it.
	/// </summary>
	private float fUseWeaponTime;
	
	//召喚怪
	private AISummonEntry pAISummonEntry;
	/// <summary>
	/// Accumulated fixed time toward the next summon; _UpdateSummon subtracts the interval instead
	/// of zeroing, so any overshoot carries into the next wait.
	/// </summary>
	private float fSummonTime;

	/// <summary>
	/// 目標
	/// </summary>
	public GameObject Target
	{
		get{ return pTarget; }
	}

	private GameObject pPlayer;

	/// <summary>
	/// Lazily cached; Unity's object truth test also fails for a destroyed object, so a destroyed
	/// player is fetched again from the controller.
	/// </summary>
	private GameObject Player
	{
		get{	
			//找尋玩家
			if(!pPlayer)
			{
				pPlayer = pMainController.GetMainPC();
			}
			return pPlayer;
		}
	}
	
	private GameObject pFriend;
	/// <summary>
	/// Stays null while the controller reports no friend, so callers must test it before use.
	/// </summary>
	private GameObject Friend
	{
		get{
			//找尋友軍
			if(!pFriend && pMainController.GetFriend() != null)
			{
				pFriend = pMainController.GetFriend().PCModel;
			}
			return pFriend;
		}
		
	}
	
	// Use this for initialization
	void Start ()
	{
	}


	/// <summary>
	/// Order matters: stat changes and summons run even during cooldown, and the cooldown branch
	/// returns before any range check or action.
	/// </summary>
	void FixedUpdate()
	{
		//如果死亡就停止
		if(pAttr.HP == 0)
		{
			return;
		}
		
		//狀態改變
		_UpdateAIState();
		
		//召喚怪
		_UpdateSummon();
		
		//CD時間處理，如果已經「失去」目標，就更換行為
		if(bCDTime)
		{
			fCDTimePass += Time.fixedDeltaTime;
			// A PC leaves cooldown on the very next tick regardless of the total.
			if(fCDTimePass >= fTotalCDTime || pAttr.IsPC)
			{
				//釋放動作
				_ChangeAIBehavior(false);
			}
			return;
		}
		else if (iCurrentAction == 0) //執行時間超過一定時間的話，就不要在執行這個指令
		{
            // Counted only while the first action has not fired.
            fAIExecuteTime += Time.deltaTime;
            if (fAIExecuteTime > 3f)
            {
                _ChangeAIBehavior(false);
                return;
            }
		}
		
		if(pAttr.IsFriend|| pAttr.IsPC)
		{	
			//使用武器時間
			fUseWeaponTime += Time.deltaTime;
			
			//有目標，就面向目標
			if(pTarget && pTargetAttr)
			{

				//--- 計算主角跟目標的距離
				Vector3 vt = Player.transform.position - transform.position;
				// Measured from the player to this character, not to the target, and used only as
				// the friend's leash test.
				float fDistant = vt.magnitude;

				//如果目標是PC
				if(pTargetAttr.IsPC)
				{
					//鎖定目標
					LockTarget();
				}
				//如果目標是怪物，而且跟PC的距離超過回歸距離，而且是支援角色
				else if(pTargetAttr.IsMonster && fDistant > fComeBackDistance && pAttr.IsFriend)
				{
					// Walk mode 1 is passed when heading back to the player; every attack target
					// is set with mode 0.
					_SetTarget(Player, 1);
					_StartCDTime();
				}
				//否則如果目標還沒死亡
				else if(pTargetAttr.HP > 0)
				{
					//如果距離小於攻擊範圍，就朝目標進攻
					Vector3 targetPosSq = _ComputerTargetDistance();
					// Squared compare avoids a square root: with range 0.4 the limit is 0.16, so a
					// target 0.3 away (0.09) triggers the action.
					float fAttackRangeSq = (fAttackRange) * (fAttackRange); 
					//判斷是否在攻距距離
					if(targetPosSq.sqrMagnitude < fAttackRangeSq)
					{
						_DoAction();
					}
				}
				//否則如果目標已經死亡但是人物還沒空下來
				else if( (pCharAnime && !(pCharAnime.IsAnimationPlaying())) ||
				    (pDriverAnime && !(pDriverAnime.IsAnimationPlaying())) )
				{
					// Only a PC dodges away after its target dies; a friend just starts cooldown.
					if(MainController.instance && pAttr.IsPC)
					{
						//鎖定目標
						LockTarget();
						
						//朝目標閃避
						transform.forward = FaceEmptySpace(transform.position, transform.forward, 0.8f);
						MainController.instance.DoDodge();
						//換行為
						_ChangeAIBehavior(false);
					}
					else
					{
						//開始CD時間
						_StartCDTime();
					}
				}
			}
			//否則如果有目標，而且tag為teleport
			else if(pTarget && pTarget.tag == "teleport")
			{
				// Reached when the target has no CCharacterAttr but is tagged teleport; the action
				// runs without any range test.
				_DoAction();
			}
			//否則，給予CD時間
			else
			{
				//開始CD時間
				_StartCDTime();
			}
		}
		else if(pAttr.IsPvpEnemy)
		{
			//使用武器時間
			fUseWeaponTime += Time.deltaTime;
			
			// A PvP enemy out of range goes straight to cooldown, which re-runs the go-back check.
			Vector3 targetPosSq = _ComputerTargetDistance();
			float fAttackRangeSq = (fAttackRange) * (fAttackRange); 
			//判斷是否在攻距距離
			if(targetPosSq.sqrMagnitude < fAttackRangeSq)
			{
				_DoAction();
			}
			else
			{
				_StartCDTime();
			}
		}
		//非友軍
		else
		{
			//有目標
			if(pTarget 
			&& !pNPCAnime.Dead 
			&& !pNPCAnime.lastAtk 
			&& !pNPCAnime.lastHit
			&& !pNPCAnime.IsOnStage
			&& !pNPCAnime.lastOnstage)
			{
				//如果距離小於攻擊範圍，就朝目標進攻
				Vector3 targetPosSq = pTarget.transform.position - transform.position;
				// Monsters measure from their transform, not from the APControl point used by
				// _ComputerTargetDistance.
				float fAttackRangeSq = (fAttackRange) * (fAttackRange); 
				//判斷是否在攻距距離
				if(targetPosSq.sqrMagnitude < fAttackRangeSq)
				{
					// Refreshes pTargetAttr and re-points the walker at the target before each
					// action.
					FaceToTarget();
					_DoAction();
				}
			}
		}
	}
	
	/// <summary>
	/// 將狀態做更新
	/// </summary>
	void _UpdateAIState()
	{
		//沒條目就不做
		if(vAIStateChange.Count == 0)
		{
			return;
		}
		
		//怪物或PVP敵人才可以做
		if(!pAttr.IsMonster && !pAttr.IsPvpEnemy)
		{
			// Friends and PCs never get HP- or distance-driven stat changes.
			return;
		}
		
		//迭代每個條目
		foreach(AIState pState in vAIStateChange)
		{
			//如果符合標準，但是還沒做就去做
			if(pState.m_pAIStateEntry.CheckCondition(_ComputerHPRate(), _ComputerTargetDistance().magnitude, false))
			{
				//已經做過了，就不做了
				if(pState.m_bDoing)
				{
					continue;
				}
				// The flag is set before applying, so later ticks with the condition still true
				// skip this entry.
				pState.m_bDoing = true;
				
				//根據不同的屬性做改變
				switch(pState.m_pAIStateEntry.m_iAttr)
				{
				//攻擊速度改變模式中
				case 2:
					//攻擊速度改變
					pNPCAnime.UpdateAtkSpeed(pState.m_pAIStateEntry.m_iParam * 0.0001f);
					//播放加強音效
					if(pState.m_pAIStateEntry.m_bEffect && pAttr.HP > 0)
					{
						pNPCAnime.PlayMySFX("buff_mon", 2f);
					}
					break;
				//移動速度改變模式中
				case 4:
					//移動速度改變
					pNPCWalkAround.UpdateRealSpeed(pAttr.MonsterMoveScale * pState.m_pAIStateEntry.m_iParam * 0.0001f);
					//播放加強音效
					if(pState.m_pAIStateEntry.m_bEffect && pAttr.HP > 0)
					{
						pNPCAnime.PlayMySFX("buff_mon", 2f);
					}
					break;
				}
				
			}
			//如果不符合，但是有做又有在改變的話，回過來
			else
			{
				//沒有在改變就不用做了
				if(!pState.m_bDoing)
				{
					continue;
				}
				// Reverting restores a fixed baseline (attack speed 1, base move scale) rather
				// than the value before the change.
				pState.m_bDoing = false;
				
				//根據不同的屬性做改變
				switch(pState.m_pAIStateEntry.m_iAttr)
				{
				//攻擊速度改變模式中
				case 2:
					//攻擊速度改變
					pNPCAnime.UpdateAtkSpeed(1f);
					break;
				//移動速度改變模式中
				case 4:
					//移動速度改變
					pNPCWalkAround.UpdateRealSpeed(pAttr.MonsterMoveScale);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// 系統性的放下怪物
	/// </summary>
	void _UpdateSummon()
	{
		//沒有召喚屬性不做
		if(pAISummonEntry == null)
		{
			return;
		}
		
		//累積時間
		fSummonTime += Time.fixedDeltaTime;
		
		//時間到，開始召喚
		if(fSummonTime > pAISummonEntry.m_fTime)
		{
			// With interval 5 and 5.02 accumulated, 0.02 carries over; at most one summon fires
			// per tick.
			fSummonTime -= pAISummonEntry.m_fTime;
			
			if(pAISummonEntry.m_bInside)
			{
				// Inside summons spawn at this character's position; otherwise Vector3.zero is
				// passed and SummonMonster decides the spot.
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI, pAISummonEntry.m_iNumber, this.transform.position);
			}
			else
			{
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI, pAISummonEntry.m_iNumber, Vector3.zero);
			}
			
		}
				
	}
	
	/// <summary>
	/// 初始化 
	/// </summary>
	public bool Init (int ai_id)
	{
		//找主程式
		GameObject pMainObject = GameObject.FindWithTag("main_control");
		if(pMainObject)
		{
			//找不到主程式物件
			pMainController = pMainObject.GetComponent<MainController>();
			if(pMainController == null)
			{
				// Returns false without changes when the controller is missing or the AI id is
				// unknown.
				return false;
			}
			
			//判斷是否為有效的ID
			if(!pMainController.pAITable.m_mapEntry.ContainsKey(ai_id))
			{
				return false;
			}
			
			//找角色的屬性物件
			pAttr = GetComponent<CCharacterAttr>();
			if(pAttr == null)
			{
				return false;
			}
			
			//--- 將需要的指標指過來
			pAIBehaviorTable = pMainController.pAIBehaviorTable;
			pAIEntry = pMainController.pAITable.m_mapEntry[ai_id];
			
			//AI狀態改變
			foreach(int iStateID in pAIEntry.m_vAIStateID)
			{
				//如果狀態ID存在
				if(pMainController.pAIStateTable.m_mapEntry.ContainsKey(iStateID))
				{
					//加入一個狀態指標
					AIState pState = new AIState();
					pState.m_pAIStateEntry = pMainController.pAIStateTable.m_mapEntry[iStateID];
					// State ids missing from the state table are skipped silently.
					vAIStateChange.Add(pState);
				}
			}
			
			//AI召喚 
			if(pAIEntry.m_iSummonID > 0)
			{
				if(pMainController.pAISummonTable.m_mapEntry.ContainsKey(pAIEntry.m_iSummonID))
				{
					// Summon id 0 or below, or an id missing from the table, leaves pAISummonEntry
					// null, which turns summoning off.
					pAISummonEntry = pMainController.pAISummonTable.m_mapEntry[pAIEntry.m_iSummonID];
				}
			}
				
		}
				
		// SuperCharAnimation on this object is preferred; the child SuperCharAnimationOnlyHuman is
		// used only without it, and later code branches on whichever is set.
		if(pAttr.IsFriend || pAttr.IsPvpEnemy || pAttr.IsPC)
		{
			//找動作指標
			pCharAnime = GetComponent<SuperCharAnimation>();
			if(!pCharAnime)
			{
				pDriverAnime = gameObject.GetComponentInChildren<SuperCharAnimationOnlyHuman>();
			}
			
			//PVP，鎖定目標
			if(pAttr.IsPvpEnemy)
			{
				// A PvP enemy starts locked on the player before any behaviour is chosen.
				_SetTarget(Player, 0);
			}
		}
		else
		{
			pNPCAnime = GetComponent<NPCAnimation>();
			pNPCWalkAround = GetComponent<NPCWalkAround>();
		}
		
		
		//換行為，一開始給0牽時間會有BUG
		_ChangeAIBehavior(true);

		return true;
	}
	
	/// <summary>
	/// 面向目標
	/// </summary>
	void FaceToTarget()
	{
		if(pTarget)
		{
			pTargetAttr = pTarget.GetComponent<CCharacterAttr>();
			
			if(pAttr.IsFriend || pAttr.IsPC)
			{
				WalkAround pWalkAround = GetComponent<WalkAround>();
				// The second argument is true for friends and false for a PC.
				pWalkAround.ChangeTarget(pTarget, !pAttr.IsPC);
			}
			else
			{
				pNPCWalkAround.ChangeTarget(pTarget);
			}
		}
	}
	
	/// <summary>
	/// 鎖定目標
	/// </summary>
	void LockTarget()
	{
		//NPC有可能鎖定PC 或者 友軍(有機率的)
		if(pAttr.IsMonster || pAttr.IsPvpEnemy)
		{
            // The friend counts only while its HP is above 0; otherwise monsters always take the
            // player.
            if (Friend && pMainController.GetFriend().HP > 0)
            {
				//不是100%鎖定住主角
				if(Random.value < 0.7f)
				{
					// About 70% of calls lock the player outright; the rest pick the nearer of
					// player and friend, and a tie goes to the player.
					_SetTarget(Player, 0);
				}
				//看誰比較近
				else
				{
					float fFriendDistantSqr = (Friend.transform.position - transform.position).sqrMagnitude;
					float fPlayerDistantSqr = (Player.transform.position - transform.position).sqrMagnitude;
					
					//打主角
					if(fPlayerDistantSqr <= fFriendDistantSqr)
					{
						_SetTarget(Player, 0);
					}
					//打隨從
					else
					{
						_SetTarget(Friend, 0);
					}
				}
			}
			else
			{
				_SetTarget(Player, 0);
			}
		}
		//友軍會鎖定屍體(有範圍之內，沒有就回主角身邊)
		else if(pAttr.IsFriend)
		{
			//尋找全部的屍體物件
			GameObject[] vcorpse = GameObject.FindGameObjectsWithTag("corpse");
			// Search radius in 1/10000 units from misc entry 10003, parameter 1; a parameter of
			// 20000 gives 2 units.
			float fFindRange = CommonData.m_pMiscTable.m_mapEntry[10003].m_Params[1] * 0.0001f;//去鎖定MISC屬性
			fComeBackDistance = CommonData.m_pMiscTable.m_mapEntry[10003].m_Params[3] * 0.0001f;//去鎖定MISC屬性
			Vector3 vMyPos = transform.position;
			
			//迭代每個物件
			foreach(GameObject obj in vcorpse)
			{
				//取得屬性
				CCharacterAttr pObjAttr = obj.GetComponent<CCharacterAttr>();
				// Only tagged objects that have attributes and HP above 0 qualify.
				if(!pObjAttr || pObjAttr.HP == 0)
				{
					continue;
				}
				
				//計算跟單位之間的距離，如果在範圍內就鎖定之
				if((obj.transform.position - vMyPos).magnitude < fFindRange)
				{
					//鎖定目標
					_SetTarget(obj, 0);
					// Takes the first qualifying object in array order within range, not the
					// nearest.
					return;
				}
			}
			
			//都找不到的話就回到主角身邊
			_SetTarget(Player, 1);
		}
		//PC會自動尋找製造的物件
		else if(pAttr.IsPC)
		{
			//尋找全部的屍體物件
			GameObject[] vcorpse = GameObject.FindGameObjectsWithTag("corpse");
			// Falls back by tag: corpse, then msobj, then teleport; only the first non-empty set
			// is scanned.
			vcorpse = vcorpse.Length == 0 ? GameObject.FindGameObjectsWithTag("msobj") : vcorpse;
			vcorpse = vcorpse.Length == 0 ? GameObject.FindGameObjectsWithTag("teleport") : vcorpse;
			
            //如果是普通攻擊，就鎖小的，否則鎖大的 pDriverAnime == null表示現在是普通打
			float fMinDistantSq = ((pDriverAnime == null) ? 1000 : 0);
			fComeBackDistance = CommonData.m_pMiscTable.m_mapEntry[10003].m_Params[3] * 0.0001f;//去鎖定MISC屬性
			Vector3 vMyPos = transform.position;
			
			//迭代每個物件
			foreach(GameObject obj in vcorpse)
			{
				//取得屬性
				CCharacterAttr pObjAttr = obj.GetComponent<CCharacterAttr>();
				// Teleport objects pass even without attributes or HP.
				if((!pObjAttr || pObjAttr.HP == 0) && obj.tag != "teleport")
				{
					continue;
				}
				
				
				//如果是傳送點，那就將之攻擊距離縮減為0
				if(obj.tag == "teleport")
				{
					WalkAround pWalk = GetComponent<WalkAround>();
					// Applies to every teleport in the set, whether or not it ends up chosen.
					pWalk.SetAttackRange(0.0f);//傳送點就直接走進去就好了，不用攻擊
				}
				
				//計算跟單位之間的距離，如果在範圍內就鎖定之
				Vector3 vPos = obj.transform.position - vMyPos;
				// fMinDistantSq holds plain distance, starting at 1000 for a nearest search
				// (normal attack) or 0 for a farthest search (driver animation). Each improvement
				// calls _SetTarget, so the last call wins: distances 3, 1.5, 2 lock 3 and then
				// 1.5.
				if((vPos.magnitude < fMinDistantSq && (pDriverAnime == null)))
				{
					//鎖定目標
					_SetTarget(obj, 0);
					fMinDistantSq = vPos.magnitude;
				}
				else if(vPos.magnitude > fMinDistantSq && (pDriverAnime != null))
				{
					//鎖定目標
					_SetTarget(obj, 0);
					fMinDistantSq = vPos.magnitude;
				}
			}
		}
				
		return;
	}
	
	/// <summary>
	/// Clearing both caches makes the next Player or Friend access query the controller again
	/// before relocking.
	/// </summary>
	public void RelockTarget()
	{
		//重新銷毀目標
		pPlayer = null;
		pFriend = null;
		LockTarget();
	}
	
	/// <summary>
	/// 設定目標(附帶走路模式)
	/// </summary>
	void _SetTarget(GameObject target, int walk_mode)
	{
		// With a null target only pTarget changes; pTargetAttr and the walkers keep their previous
		// values.
		pTarget = target;
		if(pTarget)
		{
			pTargetAttr = pTarget.GetComponent<CCharacterAttr>();
	
			//友軍走路屬性在這裡指定
			if(pAttr.IsFriend || pAttr.IsPvpEnemy || pAttr.IsPC)
			{
				WalkAround pWalkAround = GetComponent<WalkAround>();
				pWalkAround.ChangeTarget(pTarget, !pAttr.IsPC);
				
				//不是PC才鎖定走路模式
				if(!pAttr.IsPC)
				{
					// A PC's walk mode is left to its walker.
					pWalkAround.SetWalkMode(walk_mode);
				}
			}
			else
			{
				pNPCWalkAround.ChangeTarget(pTarget);
			}
		}
	}
	private void CancelAIBehavior()
	{
		// Ends the current behaviour by entering cooldown with the usual go-back check.
		_StartCDTime();
		
	}
	
	/// <summary>
	/// 換AI行為
	/// </summary>
	void _ChangeAIBehavior(bool first)
	{
		//重設CD時間
		bCDTime = false;
		fCDTimePass = 0;
		fAIExecuteTime = 0;
		iCurrentAction = 0;
		
		//挑選目前需要的行為
		pCurrentBehavior = null;
		// Behaviours are tried in m_vBehavior order and the first whose conditions hold wins, so
		// list order is priority.
		foreach(int iBehaviorID in pAIEntry.m_vBehavior)
		{
			//判斷ID是否存在
			if(!pAIBehaviorTable.m_mapEntry.ContainsKey(iBehaviorID))
			{
				continue;
			}
			AIBehaviorEntry pAIBehavior = pAIBehaviorTable.m_mapEntry[iBehaviorID];
			
			//挑選的條目必須符合條件
			if(pAIBehavior.CheckCondition(_ComputerHPRate(), _ComputerTargetDistance().magnitude, first))
			{
				pCurrentBehavior = pAIBehavior;
				break;
			}
		}
		
		//怎麼樣都找不到的話就挑一樣 空的
		if(pCurrentBehavior == null)
		{
			// Falls back to the table's empty behaviour so later code has a behaviour to read.
			pCurrentBehavior = pAIBehaviorTable.m_pNullAI;
		}
		
		//開始使用該有的行為，AI只作順序式的動作(不會使用Label)，目前行為的動作挑選最上面那個
		if(pCurrentBehavior != null)
		{
			//計算總CD時間
			fTotalCDTime = pAIEntry.m_fWaitTime + pCurrentBehavior.m_fCDTime;
			// The total just computed is, for example, 1.5 s wait plus 0.5 s CD = 2 s.
			iCurrentAction = 0;
			
			//計算動作範圍
			if(pCurrentBehavior.m_vAction.Count > 0)
			{
				// Reads action 0 because iCurrentAction was just reset.
				_ComputerAttackRange();
			}
			else
			{
				fAttackRange = 1f;
			}

			//友軍會需要走路的模式，所以會用不同控制模式
			if(pAttr.IsFriend || pAttr.IsPvpEnemy || pAttr.IsPC)
			{
				//切換動作，使用武器超過10秒做一次換武器
				//如果武器還在使用，輸出時間歸零
				if(fUseWeaponTime > 10f && !pAttr.IsPC)	//友軍機率更動
				{
					//隨機機率
					float fWeaponRef = CommonData.m_pMiscTable.m_mapEntry[10003].m_Params[2] * 0.0001f;//去鎖定MISC屬性
					// Never on the first call; otherwise the swap chance is misc entry 10003,
					// parameter 2, times 0.0001, and it applies only to non-PC roles.
					if(!first && fWeaponRef > Random.value)
					{
						// The weapon changes only while no animation is playing.
						if((pCharAnime && !(pCharAnime.IsAnimationPlaying())) ||
				   	 		(pDriverAnime && !(pDriverAnime.IsAnimationPlaying())))
						{
							AnimationHandler pHandler = GetComponent(typeof(AnimationHandler)) as AnimationHandler;
							CPlayer pPlayer = pHandler.playerObject;
							//交換武器
							pPlayer.ChangeWeapon();
							fUseWeaponTime = 0;
							//換動作
							if(pCharAnime)
							{
								pCharAnime.ChangeWeapon(pPlayer.GetCurrentWeaponType(), pPlayer.GetCurrentWeaponSkill());
								//如果是PC身分就換圖示
								if(pAttr.IsPC)
								{
									// Only a PC with SuperCharAnimation also switches the
									// on-screen weapon icon.
									pMainController.DoSwitchWeaponIcon();
								}
							}
							else if(pDriverAnime)
							{
								pDriverAnime.ChangeWeaponType(pPlayer.GetCurrentWeaponType());
							}
						}
					}                          
				}
				
				WalkAround pWalkAround = GetComponent<WalkAround>();
				// LockTarget runs after this, so a teleport target's range of 0 overrides the
				// range set here.
				pWalkAround.SetAttackRange(fAttackRange);
				
				//一進來先鎖一次錯
				LockTarget();
			}
			else
			{
				pNPCWalkAround.SetAttackRange(fAttackRange);
				//一進來先鎖一次錯
				LockTarget();
			}
		}
	}
	
	/// <summary>
	/// 開始CD時間
	/// </summary>
	void _StartCDTime()
	{
		//開始CD時間
		bCDTime = true;
		fCDTimePass = 0;
		// Marking the list done means that after the cooldown _DoAction would go straight back to
		// cooldown until a new behaviour is picked.
		iCurrentAction = pCurrentBehavior.m_vAction.Count;
		
		//如果是太近了就拉開再開始，不過PC就要一直鎖定
		if(pCurrentBehavior.m_fGoBack > 0 && pTarget)
		{
			// Example: m_fGoBack 2 and target 1.5 away give 2.25 < 4, so the character backs off
			// by 2.
			if((pTarget.transform.position - transform.position).sqrMagnitude < (pCurrentBehavior.m_fGoBack * pCurrentBehavior.m_fGoBack))
			{
				if(pAttr.IsFriend || pAttr.IsPC)
				{
					WalkAround pWalkAround = GetComponent<WalkAround>();
					pWalkAround.FayAwayTarget(pCurrentBehavior.m_fGoBack);
				}
				else
				{
					pNPCWalkAround.FayAwayTarget(pCurrentBehavior.m_fGoBack);
				}
			}
		}
		
		//PC的鎖定
		if(pAttr.IsPC)
		{
			// A PC retargets at every cooldown start.
			LockTarget();
		}
		
	}
	
	/// <summary>
	/// 做指定好的行為
	/// </summary>
	void _DoAction()
	{
		//沒有行為就不做
		if(pCurrentBehavior == null)
		{
			return;
		}
		
		//友軍版的
		if(pAttr.IsFriend || pAttr.IsPvpEnemy || pAttr.IsPC)
		{
			//攻擊動作逐一完成
			if(iCurrentAction >= pCurrentBehavior.m_vAction.Count)
			{
				// Waits for the current animation to end before cooling down.
				if( (pDriverAnime && !(pDriverAnime.IsAnimationPlaying())) ||
				    (pCharAnime && !(pCharAnime.IsAnimationPlaying())) )
				{
					//開始CD時間
					_StartCDTime();
				}
			}
			//攻擊必須要一個個的下去
			else
			{
				int atkPose = pCurrentBehavior.m_vAction[iCurrentAction];
				if((pDriverAnime && pDriverAnime.IsSkill(atkPose)) ||
				   (pCharAnime && pCharAnime.IsSkill(atkPose)) )
				{
					//顯示技能拖曳
					SuperCharController pController = GetComponent<SuperCharController>();
					if(pController)
					{
						pController.ShowDragSkill();
					}
					
					//發出一個通知，讓系統知道打出了一個技能
					SendMessage("DidAttakSkill", SendMessageOptions.DontRequireReceiver);
					
					//如果是PC就只作一個行為
					if(pAttr.IsPC)
					{
						// A PC stays on action 0, so it keeps firing the same skill.
						iCurrentAction = 0;
					}
					else
					{
						//正常的技能使用，使出來後輪到另外一個段數的技能
						++iCurrentAction;
					}
				}
				else if(pCharAnime)
				{
                    // For normal attacks progress follows the animation's own combo counter, and
                    // the action list only sets where the combo starts.
                    if (pCharAnime.atkSeq >= iCurrentAction && (pTargetAttr != null))
					{
						//顯示普攻拖曳
						SuperCharController pController = GetComponent<SuperCharController>();
						if(pController)
						{
							pController.ShowDragAtk();
						}
						
						//發出一個通知，讓系統知道打出了一個技能
						SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
				
						//輪到下一個招數
						iCurrentAction = pCharAnime.atkSeqNow;
					}
					
					//序列已經重置，代表已經從頭來過，要換一個CD時間，AI的話到這邊就結束
					else if(pCharAnime.atkSeq == 0 && iCurrentAction > 0)
					{
						// atkSeq back at 0 after progress means the combo restarted, so the
						// behaviour ends.
						_StartCDTime();
					}
				
				}
				else if(pDriverAnime)
				{
					if(pDriverAnime.atkSeq >= iCurrentAction && (pTargetAttr != null))
					{
						//顯示普攻拖曳
						SuperCharController pController = GetComponent<SuperCharController>();
						if(pController)
						{
							pController.ShowDragAtk();
						}
						
						//發出一個通知，讓系統知道打出了一個技能
						SendMessage("DidFire", SendMessageOptions.DontRequireReceiver);
				
						//輪到下一個招數
						iCurrentAction = pDriverAnime.atkSeqNow;						
					}
					
					//序列已經重置，代表已經從頭來過，要換一個CD時間，AI的話到這邊就結束
					else if(pDriverAnime.atkSeq == 0 && iCurrentAction > 0)
					{
						_StartCDTime();
					}
				}
			}
		}
		//非友軍版本的
		else
		{
			//攻擊動作逐一完成
			if(iCurrentAction >= pCurrentBehavior.m_vAction.Count)
			{
				_StartCDTime();
			}
			//攻擊必須要一個個的下去
			else
			{
				//叫出動作腳本
				int iPoseIndex = pCurrentBehavior.m_vAction[iCurrentAction];
				// The pose index goes to any OnAttack receiver on this object; the animation
				// script plays it.
				SendMessage("OnAttack", iPoseIndex, SendMessageOptions.DontRequireReceiver);
				
				//輪到下一個招數
				++iCurrentAction;
				
				//計算下一個招數的攻擊範圍
				if(iCurrentAction < pCurrentBehavior.m_vAction.Count)
				{
					// Updates the range FixedUpdate checks for the next action; after the last
					// action the old range stays.
					_ComputerAttackRange();
				}
			}
		}
		
	}
	
	/// <summary>
	/// 計算當前的招數範圍是多少
	/// </summary>
	void _ComputerAttackRange()
	{
		//友軍限定
		int iPoseID = 1;
		// Weapon type 1 is the default when no animation component is found.
		if(pAttr.IsFriend || pAttr.IsPvpEnemy || pAttr.IsPC)
		{
			if(pCharAnime)
			{
				iPoseID = pCharAnime.iWeaponType;
			}
			else if(pDriverAnime)
			{
				iPoseID = pDriverAnime.iWeaponType;	
			}
		}
		//非友軍不限定
		else
		{
			iPoseID = pNPCAnime.iWeaponType;
		}
		
		string strPoseName = CommonData.m_pPoseTable.GetPoseName(pCurrentBehavior.m_vAction[iCurrentAction], iPoseID);
		// Example: pose range 0.5 × attack-range scale 1.2 × behaviour parameter 1.5 = 0.9, inside
		// the 0.1..10 clamp.
		fAttackRange = AnimationManager.GetPoseAttackRange(strPoseName);
		fAttackRange *= pAttr.MonsterAttackRangeScale;
		//計算招數攻擊範圍 & 參數影響
		fAttackRange *= pCurrentBehavior.m_fAttackRangeParam;
		
		//最高攻擊距離
		fAttackRange = Mathf.Clamp(fAttackRange, 0.1f, 10f);
	}
	
	/// <summary>
	/// 計算目前的HP狀況 => 1~100
	/// </summary>
	int _ComputerHPRate()
	{
		// Truncates to an integer percent: HP 37 of 120 gives 30.83, stored as 30.
		return (int)(( (float)pAttr.HP / (float)pAttr.MaxHP) * 100);
	}

	/// <summary>
	/// 計算跟目標之間的距離
	/// </summary>
	Vector3 _ComputerTargetDistance()
	{
		// Without a target the result is zero, so behaviour and state conditions see distance 0.
		Vector3 targetDistance = Vector3.zero;
		if(pTarget)
		{
			Vector3 vMyPos;	//角色碰撞器位置(個人重心座標)
			
			//特殊狀況，有角色但是沒有碰撞器，會出現錯誤
			if(pCharAnime && pCharAnime.APControl)
			{
				// Uses the APControl point when present instead of the transform.
				vMyPos = pCharAnime.APControl.position;
			}
			else
			{
				vMyPos = transform.position;
			}
						
			targetDistance = pTarget.transform.position - vMyPos;
			
		}
		
		return targetDistance;
	}
	
	/// <summary>
	/// 找出面向空曠地面處
	/// </summary>
	Vector3 FaceEmptySpace(Vector3 pos, Vector3 dir, float radius)
	{
		// Rotates the facing about the up axis in 45-degree steps from 0, returning the first
		// direction with no collider within the radius, or the original direction.
		for(int i=0; i<=360; i+=45)
		{
			Vector3 testDirection= Quaternion.AngleAxis(i, Vector3.up) * dir;
			if(!Physics.Raycast(pos, testDirection, radius))
			{
				return testDirection;
			}
		}
		return dir;
	}
	
	/// <summary>
	/// 判斷是否為扇形or長方形以求出現在正確地方
	/// </summary>
	bool CheckInRange(Vector3 positionTarget, int type, float fp1, float fp2, float fp3, float fp4, float fp5)
	{
		//全體動作判斷位置的依據是主角，所以會需要將之判斷跟目標的位置然後
		Transform okTransform = transform;
		
		//扇形判斷
		if(type == 10)
		{
			//角度轉換由參考點偏移
			float frontOffset = fp1;
			float leftOffset =  fp2;			
			float startAngle =  fp3;
			float deltaAngle =  fp4;
			// A plain radius scaled by the monster's attack-range scale, compared against
			// distance, not squared distance.
			float fRadiusSq = fp5 * pAttr.MonsterAttackRangeScale;
			
			//環型攻擊，又是360度，轉成180度方便判斷
			if(deltaAngle == 0 || deltaAngle == 360)
			{
				deltaAngle = 180;
			}
			
			deltaAngle *= 0.5f;
						
			//計算紅框的中心位置
			Vector3 vCenterPos = okTransform.position;
			vCenterPos += transform.forward * frontOffset;
			vCenterPos += transform.right * leftOffset;
							
			//計算是否在向量距離之內
			Vector3 vCorePosToOther = positionTarget - vCenterPos ;
			if(vCorePosToOther.magnitude < fRadiusSq)
			{
				//計算角度
				Vector3 vNormalCoreOther = vCorePosToOther.normalized;
				
				//角度量1 => 0~180度
				float fAngle1 =  Mathf.Acos(Vector3.Dot(vNormalCoreOther, transform.forward)) * 57.29578f;
				
				//角度量2 => = 0~360度，向後轉向前轉都會大於180度
				float fAngle2 = fAngle1; 
				//如果順時針到180度之間，或者逆時針到0度之間，就需要大於180度
				Vector3 vRight = transform.right * -1;//右方反轉，不然會有相反問題
				// fAngle1 is 0..180 from the forward axis. When the target lies nearer to -right
				// (the left side) it becomes 360 minus that, so a target 90° to the left reads 270
				// and one 90° to the right reads 90.
				float fAngleRight =  Mathf.Acos(Vector3.Dot(vNormalCoreOther, vRight)) * 57.29578f;
				float fAngleLeft =  Mathf.Acos(Vector3.Dot(vNormalCoreOther, transform.right)) * 57.29578f;
				//如果右轉(小於180度)，那麼就大於180度，否則就等於角度1(當右轉的時候剛好是(360-角度))
				if(fAngleRight < fAngleLeft)
				{
					fAngle2 = 360 - fAngle2;
				}
				
				//計算攻擊範圍(如果超過360度就分段計算)
				if(fp3 + fp4 <= 360)
				{
					// The sector covers fp3 to fp3+fp4 degrees; fp3 30 and fp4 60 accept 30..90.
					if(fAngle2 >= fp3 && fAngle2 <= (fp3 + fp4))
					{
						return true;
					}
				}
				else
				{
					// A sector past 360 wraps: fp3 300 and fp4 120 accept 300 and up or 60 and
					// below.
					if(fAngle2 >= (fp3) || fAngle2 <= (fp4 - (360 - fp3)))
					{
						return true;
					}
				}
			}
			
		}
		//長方形判定
		else if(type == 11)
		{
			//角度轉換由參考點偏移
			float frontOffset = fp1;
			float leftOffset =  fp2;
			float width =  fp3;
			float height =  fp4;
			float depth =  fp5 * pAttr.MonsterAttackRangeScale;
			
			//長方形必須要有寬度
			if(width == 0)
			{
				// A zero width becomes 0.3 so the half-width test can pass.
				width = 0.3f;
			}
			
			//計算紅框的中心位置
			Vector3 vCenterPos = okTransform.position;
			vCenterPos += transform.forward * frontOffset;
			vCenterPos += transform.right * leftOffset;
							
			//計算是否在向量距離之內，但是長方的話要拆成長寬來算
			Vector3 vCorePosToOther = positionTarget - vCenterPos ;
			// The target offset is split into forward and right components. It hits when the
			// lateral part is under half the width, the forward part is under the depth and the
			// forward dot product on the XZ plane is positive, so points behind never count.
			Vector3 vForwardPoint = Vector3.Project(vCorePosToOther, transform.forward);
			float fForwardLength =  vForwardPoint.magnitude;
			Vector3 vRightPoint = Vector3.Project(vCorePosToOther, transform.right);
			float fRightLength =  vRightPoint.magnitude;
			Vector2 vTempForward = new Vector2(transform.forward.x, transform.forward.z);
			Vector2 vTempCorePosToOther = new Vector2(vCorePosToOther.x, vCorePosToOther.z);
			float fIsInFront = Vector2.Dot(vTempForward, vTempCorePosToOther);
			
			//確認長寬是否準確
			if(fRightLength < width * 0.5f && fForwardLength < depth && fIsInFront > 0)
			{
				return true;
			}
		}
		
		return false;
	}
	
/// <summary>
/// 對目標物件進行攻擊判定
/// </summary>	
void OnAttackFlush(AnimationEvent evt)
	{
		//需要判斷攻擊位置，迭代友軍、敵軍兩種物件
        if (pAttr.IsMonster || pAttr.IsPvpEnemy)
		{
			// Monsters and PvP enemies test both friend and player on each flush, whatever their
			// current target.
			_AttackFlush(evt, Friend);
			_AttackFlush(evt, Player);
		}
		else
		{
			_AttackFlush(evt, pTarget);
		}
		
		//取得動作事件尚方資料
		BscFrameData scrData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
		
		//NPCObject需要自動給它消除
		if(scrData.IP5 == 1)
		{
			// A frame value IP5 of 1 asks this object to remove itself after the hit tests.
			SendMessage("OnKillOneself", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnHitWithEvent(AnimationEvent evt)
	{
	}
	
	/// <summary>
	/// Hurt messages are ignored during cooldown or when the hurt flag is off; otherwise behaviour
	/// is re-picked, dropping progress in the current action list.
	/// </summary>
	void OnHurtWithEvent(CHurtInfo hurt_info)
	{
		//動作中間都不給換了(CD狀態)
		if(bCDTime)
		{
			return;
		}		
		
		
		//取得資料
		if(hurt_info == null || !hurt_info.m_bHurt)	//有不受傷害的可能
		{
			return;
		}	
				
		//切換AI行為
		_ChangeAIBehavior(false);
	}
	
	//對該位置做攻擊判斷，是否在攻擊範圍內
	bool _AttackFlush(AnimationEvent evt, GameObject target)
	{
		//有需要判斷的目標
		if(target)
		{
			bool bInend = true;
			
			//非全圖判定的時候才判斷範圍
			BscFrameData scrData = AnimationManager.GetAnimationEvent(evt.stringParameter, evt.time, evt.intParameter);
			// IP1 values of 9 or below hit with no range test; values above 9 go to CheckInRange,
			// where only 10 (sector) and 11 (rectangle) can pass.
			if(scrData.IP1 > 9)
			{
				bInend = CheckInRange(target.transform.position, scrData.IP1, scrData.FP1, scrData.FP2, scrData.FP3, scrData.FP4, scrData.FP5);
			}
			
			//在攻擊範圍指向目標，對目標發出打擊要求
			if(bInend)
			{
				_ExecuteHit(target, evt);
			}
			
			// Returns whether the hit was attempted, not whether damage was applied.
			return bInend;
		}
		
		return false;
	}

	/// <summary>
	/// 扣除目標的HP
	/// </summary>
	void _ExecuteHit(GameObject target, AnimationEvent evt)
	{
		if(target == null)
		{
			return;
		}
		
		//如果是無敵狀態就不給打
		SuperCharController pController = target.GetComponent<SuperCharController>();
		// An invincible target takes neither damage nor any message.
		if(pController && pController.IsInvincible())
		{
			return;
		}		
		
		CCharacterAttr myAttr = GetComponent<CCharacterAttr>();
		CCharacterAttr targetAttr = target.GetComponent<CCharacterAttr>();
		if(targetAttr == null)
		{
			return;
		}
		
		//如果是死亡狀態就不給打
		if(targetAttr.HP <= 0)
		{
			return;
		}
	
		//目標的屬性扣除玩家攻擊力
		int totalDamage = FightingFomula.ComputerDamage(evt.stringParameter, myAttr, targetAttr);
		
		//順便計算被攻擊後的動作，該面向會根據攻擊者的身分計算(是攻擊方推向被攻擊方走遠一點)
        CHurtInfo pInfo = FightingFomula.ComputerHurtPose(evt.stringParameter, targetAttr, myAttr, false);
		
		//指定攻擊者位置
		pInfo.m_AttackerPos = transform.position;
		
		//超級免疫狀態
		if(pController && pController.IsSuperArmor())
		{
			// Super armor still takes damage, but the hurt flag is cleared so hurt receivers such
			// as OnHurtWithEvent skip their reaction.
			pInfo.m_bHurt = false;
		}
		
		//對使用者發出通知
		target.transform.root.SendMessage("OnApplyDamage",totalDamage, SendMessageOptions.DontRequireReceiver);
		
		//對使用者發出通知
		target.transform.root.SendMessage("OnHitWithEvent", evt, SendMessageOptions.DontRequireReceiver);
		
		//對使用者發出通知
		target.transform.root.SendMessage("OnHurtWithEvent", pInfo, SendMessageOptions.DontRequireReceiver);
	}
}
