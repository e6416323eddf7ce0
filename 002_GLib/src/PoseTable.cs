/*
 * Stores each pose row as raw strings, with lookups by ID and type column.
 */
using UnityEngine;
using System.Collections.Generic;

public class CPoseEntry : GUtTableEntry
{
	public List<string> m_sParams = new List<string>();
    public override void _Update(string[] sRow)
    {
        // Appends every column, including column 0, without clearing earlier contents.
        foreach(string s in sRow)
        {
            m_sParams.Add(s);
        }
    }
}

public class CPoseTable : GUtTableLoader
{
    public Dictionary<int, CPoseEntry> m_mapEntry = new Dictionary<int, CPoseEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if(m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new CPoseEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
	
	/// <summary>
	/// Reads the shared CommonData table rather than this instance. type+1 skips column 0, so type
	/// 0 reads column 1. An unknown id gives an empty string.
	/// </summary>
	public string GetPoseName(int id, int type)
	{
		string strName = string.Empty;
		if(CommonData.m_pPoseTable.m_mapEntry.ContainsKey(id))
		{
			strName = CommonData.m_pPoseTable.m_mapEntry[id].m_sParams[type+1];
		}
		
		return strName;
	}
}
