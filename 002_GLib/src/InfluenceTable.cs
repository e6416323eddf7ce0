/*
 * Defines effects applied to a CPlayer, read from table rows keyed by influence ID. An
 * InfluenceUnit pairs one entry with its owner and is advanced by Update with elapsed seconds. An
 * entry with a positive effect time lasts until that time has passed and fires DoEffect every
 * m_iDOT seconds when m_iDOT is positive; an entry without one ends as soon as DoEffect has run
 * once.
 */
using UnityEngine;
using System.Collections.Generic;

public class InfluenceUnit
{
	private InfluenceEntry m_pInfluenceInfo;
	private CPlayer	m_pOwner;
	private float m_fPassTime;
	private float m_fDOTPassTime;
	private bool m_bDoEffect;

	public InfluenceUnit(InfluenceEntry entry, CPlayer owner)
	{
		m_pInfluenceInfo = entry;
		m_pOwner = owner;
	}
	
	/// <summary>
	/// One interval is subtracted instead of resetting to zero, so leftover time carries over: with
	/// m_iDOT 2 and ticks of 1.5 s, effects fire at 3.0 s and 4.5 s. Each call fires at most once.
	/// </summary>
	public void Update(float pass_time)
	{
		if(m_pInfluenceInfo.m_iEffectTime > 0)
		{
			m_fPassTime += pass_time;
			
			if(m_pInfluenceInfo.m_iDOT > 0)
			{
				m_fDOTPassTime += pass_time;
				
				if(m_fDOTPassTime >= m_pInfluenceInfo.m_iDOT)
				{
					//도트 이펙트를 준다.
					DoEffect();
					
					//남은 시간 체크
					m_fDOTPassTime -= m_pInfluenceInfo.m_iDOT;
				}
			}	
		}
	}
	
	/// <summary>
	/// Effect IDs not listed below change nothing on the owner, but they still mark the unit as
	/// having fired.
	/// </summary>
	public void DoEffect()
	{
		m_bDoEffect = true;
		
		switch(m_pInfluenceInfo.m_iEffectID)
		{
			case 10000:
				if(m_pOwner.HP > 0)
					m_pOwner.AddHP(m_pInfluenceInfo.m_iValue);
				break;
			case 10002:
				if(m_pOwner.HP == 0)
					m_pOwner.AddHP(m_pOwner.MaxHP);
				break;
			case 10008:	
				m_pOwner.m_Attr[16] += m_pInfluenceInfo.m_iValue;
				break;
			case 10009:
				m_pOwner.m_Attr[17] += m_pInfluenceInfo.m_iValue;
				break;
			case 10013:
				m_pOwner.m_Attr[21] += m_pInfluenceInfo.m_iValue;
				break;
			case 10018:
				m_pOwner.AddAngreeGauge(m_pOwner.AngerGaugeMax);
				break;
			case 10020:
				m_pOwner.AddKnightGauge(m_pOwner.KnightGaugeMax);
				break;	
			case 10022:
				m_pOwner.SetInvincible(m_pInfluenceInfo.m_iEffectTime);
				break;		
			case 10023:
				m_pOwner.SetArmorBreak(m_pInfluenceInfo.m_iEffectTime);
				break;				
			case 10024:
				m_pOwner.SetSuperArmor(m_pInfluenceInfo.m_iEffectTime);
				break;
			case 11000:
				if(m_pOwner.HP > 0)
				{
					// Here m_iValue is a percentage of MaxHP: 15 with MaxHP 2000 restores 300.
					int recoverHp = Mathf.RoundToInt(m_pInfluenceInfo.m_iValue * 0.01f * m_pOwner.MaxHP);
					m_pOwner.AddHP(recoverHp);
				}
				break;					
		}
	}

	public int GetInfluenceID()
	{
		return m_pInfluenceInfo.m_iInfluenceID;
	}
	
	/// <summary>
	/// The setter is ignored for entries without a positive effect time, so it cannot end a
	/// one-shot unit.
	/// </summary>
	public float PassTime
	{
		get => 
			m_fPassTime;
		set
		{
			if(m_pInfluenceInfo.m_iEffectTime > 0)
				m_fPassTime = value;	
		}	
	}
	
	public bool IsCompleted()
	{
		if(m_pInfluenceInfo.m_iEffectTime > 0)
		{
			if(m_fPassTime >= m_pInfluenceInfo.m_iEffectTime)
				return true;
			else	
				return false;
		}

		return m_bDoEffect;
	}

	public float GetExpRate()
	{
		// Here m_iValue counts hundredths of a percent: 1500 gives a rate of 0.15, shown as 15% by
		// GetBuffString.
		if(m_pInfluenceInfo.m_iEffectID == 10003)
		{
			return m_pInfluenceInfo.m_iValue * 0.0001f;
		}

		return 0.0f;
	}

	public string GetBuffString()
	{
		switch(m_pInfluenceInfo.m_iEffectID)
		{
			case 10003:
				return ("XP + " + m_pInfluenceInfo.m_iValue/100.0f + "%");
			case 10008:
				return ("Atk + "+ m_pInfluenceInfo.m_iValue);
			case 10009:
				return ("Atk Up " + m_pInfluenceInfo.m_iValue/100.0f + "%");
			case 10013:
				return ("Def + " + m_pInfluenceInfo.m_iValue/100.0f + "%"); 
			case 10022:
				return ("Invincible");
			case 10023:
				return ("Armor Break");
			case 10024:
				return ("Super Armor");
		}
		return string.Empty;
	}

	public int GetCountDownTime()
	{
		return m_pInfluenceInfo.m_iEffectTime-(int)m_fPassTime;
	}

	public string GetCountDownTimeString()
	{
		if(m_pInfluenceInfo.m_iEffectTime > 0)
		{
			// Splits the remaining seconds into hh:mm:ss, so 3725 gives 01:02:05.
			int curPass = m_pInfluenceInfo.m_iEffectTime-(int)m_fPassTime;
			
			int hour = curPass/3600;
			int min = (curPass-(hour * 3600))/60;
			int sec =  (curPass-(hour * 3600) - (min * 60));
			
			return hour.ToString("D2") + ":" +min.ToString("D2") + ":"+sec.ToString("D2");
		}
		return string.Empty;
	}
}


public class InfluenceEntry:GUtTableEntry
{
	public int	m_iInfluenceID;
	public int m_iEffectID;
	public int m_iValue;
	public int m_iEffectTime;
	public int m_iDOT;
	public string m_sSFX1;
	public string m_sSFX2;
	public string m_sSFX3;

	/// <summary>
	/// Expects eight columns in this order.
	/// </summary>
	public override void _Update(string[] sRow)
	{
		m_iInfluenceID = int.Parse(sRow[0]);
		m_iEffectID = int.Parse(sRow[1]);
		m_iValue = int.Parse(sRow[2]);
		m_iEffectTime = int.Parse(sRow[3]);
		m_iDOT = int.Parse(sRow[4]);
		m_sSFX1 = sRow[5];
		m_sSFX2 = sRow[6];
		m_sSFX3 = sRow[7];

	}

}

public class InfluenceTable:GUtTableLoader
{
	public Dictionary<int, InfluenceEntry> m_mapInfluences = new Dictionary<int, InfluenceEntry>();

	/// <summary>
	/// Returning null for a repeated ID makes the loader skip that row, so the first occurrence
	/// wins.
	/// </summary>
	protected override GUtTableEntry _MakeEntry(int iKey)
	{ 
		if(m_mapInfluences.ContainsKey(iKey) == true)
		{
			return null;
		}

		InfluenceEntry entry = new InfluenceEntry();
		m_mapInfluences.Add(iKey, entry);
		
		return entry; 
	}
}
