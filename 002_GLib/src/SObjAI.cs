/*
 * Periodically summons monsters for a chest-like object. Init must run first: it finds the
 * MainController by tag, checks the AI id and a CCharacterAttr, then takes the summon entry named
 * by the AI entry, if any. Each FixedUpdate adds fixed time, and every m_fTime seconds asks the
 * MainController to summon m_iNumber monsters, either at this object or at the origin. Without a
 * summon entry, or once HP is 0, nothing is summoned.
 */
using UnityEngine;

// 宝箱AI
// 宝箱只做AI
// 简洁且独立的AI唯一考虑就是生成一堆怪物，这种机制以后会越来越有限
// 因为每个怪物的AI都可能不同。

public class SObjAI : MonoBehaviour
{
	private		MainController		pMainController	= null;	// 主控(主要用来生成角色)
	private		CCharacterAttr		pAttr			= null;
	private		AIEntry				pAIEntry		= null;
	private		AISummonEntry		pAISummonEntry	= null;
	private		float				m_fTimePass;

	void Start() {
		m_fTimePass = 0.0f;
	}
	
	// fixedupdate 不受update动作机频率影响
	void FixedUpdate() {
		_UpdateSummon();
	}
	
	// summon
	private void _UpdateSummon() {
		// Checking the summon entry first also covers an object whose Init never ran or found
		// nothing.
		if(pAISummonEntry == null || pAttr.HP == 0) {
			return;
		}
		m_fTimePass += Time.fixedDeltaTime;
		if (m_fTimePass > pAISummonEntry.m_fTime) {
			// Subtracting keeps the overshoot: with m_fTime 3 and 3.02 s elapsed, the next wave
			// counts from 0.02.
			m_fTimePass -= pAISummonEntry.m_fTime;
			if(pAISummonEntry.m_bInside) {
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI,	pAISummonEntry.m_iNumber,	transform.position);		// 宝箱对怪物位置影响上级策划搞的不清晰
			} else {
				pMainController.SummonMonster(pAISummonEntry.m_iMonsterID, pAISummonEntry.m_iMonsterAI,	pAISummonEntry.m_iNumber,	Vector3.zero	);
			}
		}
	}
	
	public bool	Init(int ai_id) {
		// With no tagged object, it still returns true and leaves every reference null, so
		// summoning stays off.
		GameObject pControl = GameObject.FindWithTag("main_control");
		if(pControl) {
			pMainController = pControl.GetComponent<MainController>();
			if(pMainController == null) {
				return false;
			}
			
			if(!pMainController.pAITable.m_mapEntry.ContainsKey(ai_id)) {
				return false;
			}

			pAttr = GetComponent<CCharacterAttr>();
			if(pAttr == null) {
				return false;
			}

			pAIEntry = pMainController.pAITable.m_mapEntry[ai_id];
			// A summon id of 0 or less, or one absent from the table, leaves summoning off.
			if(pAIEntry.m_iSummonID > 0) {
				if(pMainController.pAISummonTable.m_mapEntry.ContainsKey(pAIEntry.m_iSummonID)) {
					pAISummonEntry = pMainController.pAISummonTable.m_mapEntry[pAIEntry.m_iSummonID];
				}
			}
		}
		return true;
	}
}
