using System.Collections.Generic;

public class AISummonEntry : GUtTableEntry
{
	// Members
	public float		m_fTime;			// seconds between summons
	public bool			m_bInside;			// true: at the summoner's position, false: Vector3.zero
	public int			m_iMonsterID;		// monster_table id (ID*100+Lv)
	public int			m_iMonsterAI;		// ai id of the summoned monsters
	public int			m_iNumber;

	// Member Functions
	// 0 SummonID, 1 Time f (s), 2 Inside (0/1), 3 MonsterID, 4 MonsterAI, 5 Number
	public override void _Update(string[] sRow)
	{
		m_fTime			= float.Parse(sRow[1], System.Globalization.CultureInfo.InvariantCulture);
		m_bInside		= int.Parse(sRow[2]) != 0;
		m_iMonsterID	= int.Parse(sRow[3]);
		m_iMonsterAI	= int.Parse(sRow[4]);
		m_iNumber		= int.Parse(sRow[5]);
	}
}

public class AISummonTable : GUtTableLoader
{
	// Members
	public Dictionary<int, AISummonEntry>	m_mapEntry	= new Dictionary<int, AISummonEntry>();

	// Constructor
	public AISummonTable() {}

	// Member Functions
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if( m_mapEntry.ContainsKey(iKey) ) return null;

		AISummonEntry pEntry = new AISummonEntry();
		m_mapEntry.Add(iKey, pEntry);
		return pEntry;
	}
}
