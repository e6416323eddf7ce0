/*
 * Loads item name rows into a map keyed by item id: each entry holds an integer name id, a name
 * and a tip, with double quotes stripped from the two strings.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemNameTableEntry : GUtTableEntry 
{
	public int m_iNameID;			// name id
	public string m_sName;			// name
	public string m_sTip;			// tip

	public override void _Update(string[] sRow)
	{	
		m_iNameID 	= int.Parse(sRow[0]);
		m_sName 	= sRow[1];		m_sName = m_sName.Replace("\"", string.Empty);
		m_sTip 		= sRow[2];		m_sTip 	= m_sTip.Replace("\"", string.Empty);	
	}
}

public class CItemNameTable : GUtTableLoader
{
	public Dictionary<int, ItemNameTableEntry> m_mapEntry = new Dictionary<int, ItemNameTableEntry> ();

	/// <summary>
	/// A key that is already present returns null and keeps the existing entry; otherwise a new
	/// empty entry is added before any row fills it.
	/// </summary>
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		if (m_mapEntry.ContainsKey (iKey))
			return null;
		
		ItemNameTableEntry pEntry = new ItemNameTableEntry ();
		
		m_mapEntry.Add (iKey, pEntry);
		
		return pEntry;
	}
}
