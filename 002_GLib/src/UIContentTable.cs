using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// UIヘルパーIDテーブルクラス（行単位）.
/// </summary>
public class CUIContentTableEntry : GUtTableEntry
{
    /// <summary>
    /// キー.
    /// </summary>
    public int m_Key;
    /// <summary>
    /// ヘルプID.
    /// </summary>
    public int m_ID;
    /// <summary>
    /// テキスト.
    /// </summary>
    public string m_Text;

    /// <summary>
    /// コンストラクタ.
    /// </summary>
    public CUIContentTableEntry()
    {
    }

    /// <summary>
    /// データ更新.
    /// </summary>
    /// <param name="sRow">1行データ.</param>
    public override void _Update(string[] sRow)
    {
        m_Key  = int.Parse(sRow[0]);
        m_ID   = int.Parse(sRow[1]);
        m_Text = sRow[2];
    }
}

/// <summary>
/// UIヘルパーIDテーブルクラス.
/// </summary>
public class CUIContentTable : GUtTableLoader
{
    /// <summary>
    /// テーブルデータのリスト.
    /// </summary>
    public Dictionary<int, CUIContentTableEntry> m_mapEntry = new Dictionary<int, CUIContentTableEntry>();

    /// <summary>
    /// テーブル作成.
    /// </summary>
    /// <param name="iKey">テーブルキー.</param>
    /// <returns>UIヘルパーIDテーブル.</returns>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        CUIContentTableEntry tmp = new CUIContentTableEntry();

        // Entries are keyed by the loader key, which is what lookups such as m_mapEntry[6001] use,
        // not m_ID. Duplicates throw ArgumentException.
        m_mapEntry.Add(iKey, tmp);

        return tmp;
    }
}
