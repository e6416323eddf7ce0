using System.Collections.Generic;
using System.Globalization;

// The condition columns that behaviours and state changes share: a row applies while the HP rate
// (0-100) and the distance to the target lie inside its inclusive ranges.
public class AIConditionEntry : GUtTableEntry
{
	// Members
	public int			m_iHPMin;
	public int			m_iHPMax;
	public float		m_fDistMin;
	public float		m_fDistMax;
	public int			m_iFirst;			// 0 any time, 1 only as the first choice, 2 never as the first choice

	// Member Functions
	public bool CheckCondition(int hpRate, float targetDist, bool first)
	{
		if( hpRate < m_iHPMin || hpRate > m_iHPMax ) return false;
		if( targetDist < m_fDistMin || targetDist > m_fDistMax ) return false;
		if( m_iFirst == 1 && !first ) return false;
		if( m_iFirst == 2 && first ) return false;
		return true;
	}

	// Columns 1-5: HPMin, HPMax, DistMin f, DistMax f, First
	protected void _UpdateCondition(string[] sRow)
	{
		m_iHPMin	= int.Parse(sRow[1]);
		m_iHPMax	= int.Parse(sRow[2]);
		m_fDistMin	= float.Parse(sRow[3], CultureInfo.InvariantCulture);
		m_fDistMax	= float.Parse(sRow[4], CultureInfo.InvariantCulture);
		m_iFirst	= int.Parse(sRow[5]);
	}
}

public class AIBehaviorEntry : AIConditionEntry
{
	// Members
	public float		m_fCDTime;
	public float		m_fGoBack;
	public float		m_fAttackRangeParam	= 1f;
	public List<int>	m_vAction			= new List<int>();	// pose ids, played in order

	// Member Functions
	// 0 BehaviorID, 1 HPMin, 2 HPMax, 3 DistMin f, 4 DistMax f, 5 First, 6 CDTime f (s),
	// 7 GoBack f (distance to back away to after the actions, 0 none), 8 AttackRangeParam f,
	// 9.. pose ids of the actions; an empty cell or a 0 ends the list.
	public override void _Update(string[] sRow)
	{
		_UpdateCondition(sRow);
		m_fCDTime			= float.Parse(sRow[6], CultureInfo.InvariantCulture);
		m_fGoBack			= float.Parse(sRow[7], CultureInfo.InvariantCulture);
		m_fAttackRangeParam	= float.Parse(sRow[8], CultureInfo.InvariantCulture);
		for( int i = 9; i < sRow.Length; ++i )
		{
			if( sRow[i].Length == 0 ) break;
			int iPose = int.Parse(sRow[i]);
			if( iPose == 0 ) break;
			m_vAction.Add(iPose);
		}
	}
}

public class AIBehaviorTable : GUtTableLoader
{
	// Members
	public Dictionary<int, AIBehaviorEntry>	m_mapEntry	= new Dictionary<int, AIBehaviorEntry>();
	public AIBehaviorEntry					m_pNullAI	= new AIBehaviorEntry();	// no actions: the unit only closes in and waits

	// Constructor
	public AIBehaviorTable() {}

	// Member Functions
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if( m_mapEntry.ContainsKey(iKey) ) return null;

		AIBehaviorEntry pEntry = new AIBehaviorEntry();
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}
}
