/*
 * Combat formulas turn attacker and defender attribute components into a damage number and a
 * knockback result. Both methods look the pose up in the shared pose-rate table and add its bonus
 * to a base rate of 1 plus the attacker's own rate; a pose not in the table adds nothing.
 * CHurtInfo carries the knockback outcome back to the caller.
 */
using UnityEngine;

public class CHurtInfo
{
	public Vector3	m_AttackerPos;
	public bool		m_bHurt;
	public float	m_fDistance;
}

public class FightingFomula  {
	
	
	/// <summary>
	/// Damage is Atk × (1 + AtkRate + pose AttackRate) × (1 − target Def), truncated toward zero;
	/// e.g. Atk 100, AtkRate 0.2, pose 0.1, Def 0.25 gives 100 × 1.3 × 0.75 = 97.5, returned as 97.
	/// </summary>
	public static int ComputerDamage( string pose,CCharacterAttr source_attr, CCharacterAttr target_attr )
	{
		if ( source_attr == null ) return 0;
		
		float fAtkRate = 1.0f + source_attr.AtkRate;
		if ( CommonData.m_pPoseRateTable.m_mapEntry.ContainsKey(pose) )
		{
			fAtkRate += CommonData.m_pPoseRateTable.m_mapEntry[pose].AttackRate;
		}
		
		int _tDamage = 0;
		if ( target_attr ) _tDamage = (int)(source_attr.Atk * fAtkRate * (1.0f - target_attr.Def));
		else _tDamage = (int)(source_attr.Atk * fAtkRate);
		
		return _tDamage;	
	}
	
	public static CHurtInfo ComputerHurtPose( string pose,CCharacterAttr defender, CCharacterAttr attacker, bool force_hurt )
	{
		CHurtInfo	_tHurtInfo = new CHurtInfo();
		
		if ( null == defender || null == attacker ) return _tHurtInfo; // 缺少实例
		
		if ( (attacker.IsPC && defender.IsPvpEnemy) ||
			(defender.IsPC && attacker.IsPvpEnemy) ) force_hurt = true; // Arena 中双方一定会造成击退效果
		
		float fPenetrateRate = 1.0f + attacker.PenetrateRate;
		float fHitBackDistance = 0.0f;
		if ( CommonData.m_pPoseRateTable.m_mapEntry.ContainsKey(pose) )
		{
			fPenetrateRate += CommonData.m_pPoseRateTable.m_mapEntry[pose].PenetrateRate;
			fHitBackDistance = CommonData.m_pPoseRateTable.m_mapEntry[pose].m_fHitBackDistance;
		}
		
		int Attack = (int)(attacker.Penetrate * fPenetrateRate);
		
		// Penetration must reach the armor, ties included; e.g. Penetrate 40 with total rate 1.5
		// gives 60, which knocks back against Armor 60.
		if ( Attack >= defender.Armor ) {
			_tHurtInfo.m_bHurt = true;
			_tHurtInfo.m_fDistance = fHitBackDistance;
		}
		else if ( force_hurt ){		// 强制击退
			_tHurtInfo.m_bHurt = true;
			_tHurtInfo.m_fDistance = fHitBackDistance;

			// A forced knockback whose pose sets no distance still pushes 0.3.
			if( 0.0f == fHitBackDistance )
			{
				_tHurtInfo.m_fDistance = 0.3f;	
			}
		}
		
		return _tHurtInfo;
		
	}
}
