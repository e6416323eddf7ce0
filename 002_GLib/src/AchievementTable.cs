using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 成就データテーブルクラス（行単位）.
/// </summary>
public class AchievementTableEntry : GUtTableEntry
{
    /// <summary>
    /// キー.
    /// </summary>
    public int m_iKey;
    /// <summary>
    /// 成就番号.
    /// </summary>
    public int m_iID;
    /// <summary>
    /// 成就種類.
    /// </summary>
    public int m_iType;
    /// <summary>
    /// 成就名.
    /// </summary>
    public string m_strAchievementName;
    /// <summary>
    /// 成就コメント.
    /// </summary>
    public string m_strComment;
    /// <summary>
    /// 成就アイコン名.
    /// </summary>
    public string m_strIconName;
    /// <summary>
    /// 得点.
    /// </summary>
    public int m_iScore;
    /// <summary>
    /// 引数１.
    /// </summary>
    public int m_iArg1;
    /// <summary>
    /// 引数２.
    /// </summary>
    public int m_iArg2;
    /// <summary>
    /// 引数３.
    /// </summary>
    public int m_iArg3;
    /// <summary>
    /// 成就報酬.
    /// </summary>
    public int m_iReward;
    /// <summary>
    /// Enable/Disable.
    /// </summary>
    public int m_iEnable;
    public string m_iGPGSID = string.Empty;

    /// <summary>
    /// データ読み込み.
    /// </summary>
    /// <param name="sRow">1行データ.</param>
    public override void _Update(string[] sRow)
    {
        // Each row needs at least 13 columns. Numeric columns use int.Parse, which throws
        // FormatException on non-numeric text.
        m_iKey              = int.Parse(sRow[0]);
        m_iID               = int.Parse(sRow[1]);
        m_iType             = int.Parse(sRow[2]);
        m_strAchievementName= sRow[3];
        m_strComment        = sRow[4];
        m_strIconName       = sRow[5];
        m_iScore            = int.Parse(sRow[6]);
        m_iArg1             = int.Parse(sRow[7]);
        m_iArg2             = int.Parse(sRow[8]);
        m_iArg3             = int.Parse(sRow[9]);
        m_iReward           = int.Parse(sRow[10]);
        m_iEnable           = int.Parse(sRow[11]);
        m_iGPGSID           = sRow[12];
    }
}

/// <summary>
/// 成就データテーブルクラス.
/// </summary>
public class AchievementTable : GUtTableLoader
{
    /// <summary>
    /// 成就データのリスト.
    /// </summary>
    public Dictionary<int, AchievementTableEntry> m_mapEntry = new Dictionary<int, AchievementTableEntry>();

    /// <summary>
    /// データ構築.
    /// </summary>
    /// <param name="iKey">キー.</param>
    /// <returns>データベース.</returns>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        AchievementTableEntry tmp = new AchievementTableEntry();

        // Dictionary.Add throws ArgumentException on a duplicate key, so keys must be unique per
        // table.
        m_mapEntry.Add(iKey, tmp);

        return tmp;
    }

    /// <summary>
    /// 種類別の検索.
    /// </summary>
    /// <param name="type">成就種類.</param>
    public void FindEntryByType(AchievementType type, List<AchievementTableEntry> tagList)
    {
        // The caller's list is cleared first, so it can be reused between calls.
        tagList.Clear();

        foreach (var iter in m_mapEntry.Values)
        {
            if (iter.m_iType == (int)type)
            {
                tagList.Add(iter);
            }
        }
    }

    /// <summary>
    /// ID別の検索.
    /// </summary>
    /// <param name="id">成就ID.</param>
    /// <returns>検索結果.</returns>
    public AchievementTableEntry FindEntryByID(int id)
    {
        AchievementTableEntry tmp = null;

        // Linear scan matching m_iID instead of the dictionary key. With duplicate IDs, the entry
        // returned depends on dictionary enumeration order.
        foreach (var iter in m_mapEntry.Values)
        {
            if (iter.m_iID == id)
            {
                tmp = iter;
                break;
            }
        }

        return tmp;
    }

    public String GPGS_ID(String id)
    {
        // The first two characters are dropped before parsing: "xx12" looks up ID 12. Shorter
        // strings throw, and an unknown ID gives an empty string.
        id = id.Remove(0, 2);
        AchievementTableEntry entry = FindEntryByID(int.Parse(id));
        return null != entry ? entry.m_iGPGSID : string.Empty;
    }
}
