/*
 * Parses UI text rows into an ID and a quote-stripped string, keyed by row key in
 * CUIContentTable's map.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIContentEntry : GUtTableEntry
{
	public int m_ID;
	public string m_Text;
	
	public override void _Update( string[] sRow )
	{
		m_ID = int.Parse(sRow[0]);
		m_Text = sRow[1].Replace("\"", string.Empty);
	}
}

public class CUIContentTable : GUtTableLoader
{
    public Dictionary<int, UIContentEntry> m_mapEntry = new Dictionary<int, UIContentEntry>();

    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        // Returns null for a duplicate key; the first stored entry wins.
        if (m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new UIContentEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }
}
