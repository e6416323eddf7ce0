using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 助言データテーブルクラス（行単位）.
/// </summary>
public class LevelTipTableEntry : GUtTableEntry
{
    /// <summary>
    /// キー.
    /// </summary>
    public int m_iKey;
    /// <summary>
    /// プレイヤーレベル.
    /// </summary>
    public int m_iPlayerLevel;
    /// <summary>
    /// 助言名.
    /// </summary>
    public string m_strTipName;
    /// <summary>
    /// 助言アイコン名.
    /// </summary>
    public string m_strIconName;
    /// <summary>
    /// 助言コメント.
    /// </summary>
    public string m_strComment;
    /// <summary>
    /// 助言の種類：0->Title,1->Message;2-> Both
    /// </summary>
    public int m_iType;

    /// <summary>
    /// データ読み込み.
    /// </summary>
    /// <param name="sRow">1行データ.</param>
    public override void _Update(string[] sRow)
    {
        // Rows need at least six columns, and int.Parse throws on non-numeric numeric fields.
        m_iKey              = int.Parse(sRow[0]);
        m_iPlayerLevel      = int.Parse(sRow[1]);
        m_strTipName        = sRow[2];
        m_strIconName       = sRow[3];
        m_strComment        = sRow[4];
        m_iType             = int.Parse(sRow[5]);
    }
}

/// <summary>
/// 助言データテーブルクラス.
/// </summary>
public class LevelTipTable : GUtTableLoader
{
    /// <summary>
    /// 助言データのリスト.
    /// </summary>
    public Dictionary<int, LevelTipTableEntry> m_mapEntry = new Dictionary<int, LevelTipTableEntry>();

    /// <summary>
    /// データ構築.
    /// </summary>
    /// <param name="iKey">キー.</param>
    /// <returns>データベース.</returns>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        LevelTipTableEntry tmp = new LevelTipTableEntry();

        // Duplicate keys throw ArgumentException from Dictionary.Add.
        m_mapEntry.Add(iKey, tmp);

        return tmp;
    }

    /// <summary>
    /// 検索（キャラクターレベル）.
    /// </summary>
    /// <param name="playerLevel">プレイヤーレベル.</param>
    /// <param name="tagList">検索結果.</param>
    public void FindEntryByPlayerLevel(int playerLevel, List<LevelTipTableEntry> tagList)
    {
        tagList.Clear();

        foreach (var iter in m_mapEntry.Values)
        {
            // Exact level match, excluding type 2. Clears the caller's list first.
            if (iter.m_iPlayerLevel == playerLevel && iter.m_iType != 2)
            {
                tagList.Add(iter);
            }
        }
    }

    /// <summary>
    /// 現在のプレイヤーレベル以上に対するヒントを取得.
    /// </summary>
    /// <param name="playerLevel">プレイヤーレベル.</param>
    /// <returns>検索結果.</returns>
    public LevelTipTableEntry FindNextEntryByPlayerLevel(int playerLevel)
    {
		int levelTemp = Int32.MaxValue;
        LevelTipTableEntry entry = null;

        foreach (var iter in m_mapEntry.Values)
        {
            // Strictly higher levels only, excluding type 1. Player level 5 with tips at 7 and 10
            // gives 7. Null if none; ties go to the first entry met in dictionary order.
            if (iter.m_iPlayerLevel > playerLevel && iter.m_iType != 1)
            {
                // The null check also accepts a tip whose level is Int32.MaxValue, which the
                // strict comparison alone would reject.
                if (entry == null || iter.m_iPlayerLevel < levelTemp)
                {
                    levelTemp = iter.m_iPlayerLevel;
                    entry = iter;
                }
            }
        }

        return entry;
    }
}
