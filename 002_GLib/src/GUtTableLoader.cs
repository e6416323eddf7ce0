/*
 * Parses CSV-like table text line by line into entries that subclasses create and store. Lines
 * that start with Table: or RawData: are skipped, and a Dimension: line fills the three counters.
 * Every other non-empty line is split on commas, its first cell chooses the int or string
 * _MakeEntry overload, and the entry is filled by _Update and then passed to _Loaded.
 */
using UnityEngine;

/// <summary>
/// The base row type; subclasses override _Update to read their own columns from the split row.
/// </summary>
public class GUtTableEntry
{
    public virtual void _Update(string[] sRow)
    {
    }
}

//////////////////////////////////////////////////////////////////////////////////////////////////////
public class GUtTableLoader
{
    public int m_iDimension;
    public int m_iRows;
    public int m_iNum;

    public bool ParseText(string data)
    {
        return ParseText(data, false);
    }

    public bool ParseText(string data, bool replace_comma)
    {
        // Returns false only for empty text; any other text returns true, even when no row
        // produced an entry.
        if (data.Length == 0) return false;

        // Double quotes are removed everywhere, so a quoted cell cannot protect a comma; with
        // replace_comma set, a full-width comma in a cell becomes an ASCII comma after the split.
        data = data.Replace("\"", string.Empty);
        data = data.Replace("\r", string.Empty);

        string[] lines = data.Split(new char[] { '\n' });

        foreach (string line in lines)
        {
            if (line.StartsWith("Table:") || line.StartsWith("RawData:"))
            {
                continue;
            }
            else if (line.StartsWith("Dimension:"))
            {
                // Skips the 10-character prefix and reads three integers, so "Dimension:3,120,5"
                // sets 3, 120 and 5.
                string str = line.Substring(10);
                string[] array = str.Split(new char[] { ',' });
                m_iDimension = int.Parse(array[0]);
                m_iRows = int.Parse(array[1]);
                m_iNum = int.Parse(array[2]);
            }
            else if (line.Length > 0)
            {
                string[] column = line.Split(new char[] { ',' });

                GUtTableEntry entry = null;

                int iKey;
                if (int.TryParse(column[0], out iKey) == true)
                {
                    entry = _MakeEntry(iKey);
                }
                else
                {
                    entry = _MakeEntry(column[0]);
                }

                // A null entry, which subclasses return for a repeated key, skips the whole row.
                if (entry != null)
                {
                    for (int i = 0; i < column.Length; ++i)
                    {
                        // A literal backslash followed by n becomes a real newline.
                        column[i] = column[i].Replace("\\n", "\n");
                        if (replace_comma == true)
                        {
                            column[i] = column[i].Replace("，", ",");
                        }
                    }

                    entry._Update(column);

                    _Loaded(entry);
                }
            }
        }

        return true;
    }

    //하위 클래스에서 Make 한다.
    protected virtual GUtTableEntry _MakeEntry(int iKey)
    {
        return new GUtTableEntry();
    }

    protected virtual GUtTableEntry _MakeEntry(string sKey)
    {
        return new GUtTableEntry();
    }

    protected virtual void _Loaded(GUtTableEntry entry)
    {
    }
}
//////////////////////////////////////////////////////////////////////////////////////////////////////
