using System.Collections.Generic;

public class AIStateEntry : AIConditionEntry
{
	// Members
	public int			m_iAttr;			// 2 attack speed, 4 move speed
	public int			m_iParam;			// speed factor x1e-4 (15000 = 1.5 times)
	public bool			m_bEffect;			// play the buff sound when the change starts

	// Member Functions
	// 0 StateID, 1 HPMin, 2 HPMax, 3 DistMin f, 4 DistMax f, 5 First (always checked as not first),
	// 6 Attr, 7 Param, 8 Effect (0/1)
	public override void _Update(string[] sRow)
	{
		_UpdateCondition(sRow);
		m_iAttr		= int.Parse(sRow[6]);
		m_iParam	= int.Parse(sRow[7]);
		m_bEffect	= int.Parse(sRow[8]) != 0;
	}
}

public class AIStateTable : GUtTableLoader
{
	// Members
	public Dictionary<int, AIStateEntry>	m_mapEntry	= new Dictionary<int, AIStateEntry>();

	// Constructor
	public AIStateTable() {}

	// Member Functions
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if( m_mapEntry.ContainsKey(iKey) ) return null;

		AIStateEntry pEntry = new AIStateEntry();
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}
}

// One unit's use of a state change: m_bDoing while the change is applied.
public class AIState
{
	public AIStateEntry	m_pAIStateEntry;
	public bool			m_bDoing;
}
