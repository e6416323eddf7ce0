/*
 * Turns rows of item-table text into typed item records. The loader base calls _MakeEntry with a
 * row key, and CItemTable creates an ItemTableEntry and stores it in m_mapEntry under that key
 * before handing it back. _Update then fills the same object from the row's 28 columns, so the map
 * entry gets the parsed values. IsSuitItem is a static range check on item IDs and needs no loaded
 * data.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemTableEntry : GUtTableEntry
{
    public int m_iID;
	public int m_iNameID;
	public string m_sIcon;
	public int m_iType;
	public int m_iPartID;
	public string m_sModelName;
	public int m_iSet;
	public int m_iMaxHP;
	public int m_iAtk;
	public int m_iDef;
	public int m_iPenetrate;
	public int m_iArmor;
	public int m_iMoveSpeed;
	public int m_iAtkSpeed;
	public int m_iAngryCharge;
	public int m_iKnightCharge;
	public int m_iMusoSkillID;
    public int m_iSkillAID;
    public int m_iSkillBID;
    public int m_iSkillCID;
    public int m_iInfluenceID;//兵器的类型,影响到武功
    public string m_sSFX1;//武器攻击的系统声音,快速轻盈
    public string m_sSFX2;//武器攻击的系统声音,快速沉重
    public string m_sSFX3;//武器攻击的系统声音,中等轻盈		
    public string m_sSFX4;//武器攻击的系统声音,中等沉重
    public string m_sSFX5;//武器攻击的系统声音,慢速轻盈
    public string m_sSFX6;//武器攻击的系统声音,慢速沉重
    public string m_sShopSFX;//商店特效
	
	/// <summary>
	/// Column positions are fixed: sRow[0] to sRow[27] must all exist, or indexing throws. Every
	/// numeric column must be a valid int, or int.Parse throws a FormatException.
	/// </summary>
	public override void _Update( string[] sRow )
    {
        m_iID = int.Parse(sRow[0]);
		m_iNameID = int.Parse(sRow[1]);
		m_sIcon = sRow[2];
		m_iType = int.Parse(sRow[3]);
		m_iPartID = int.Parse(sRow[4]);
		// Replace removes every double quote, not just the outer pair, so a field "\"Sword_01\""
		// becomes Sword_01.
		m_sModelName = sRow[5].Replace("\"", string.Empty);
		m_iSet = int.Parse(sRow[6]);
		m_iMaxHP = int.Parse(sRow[7]);
		m_iAtk = int.Parse(sRow[8]);
		m_iDef = int.Parse(sRow[9]);
		m_iPenetrate = int.Parse(sRow[10]);
		m_iArmor = int.Parse(sRow[11]);
		m_iMoveSpeed = int.Parse(sRow[12]);
		m_iAtkSpeed = int.Parse(sRow[13]);
		m_iAngryCharge = int.Parse(sRow[14]);
		m_iKnightCharge = int.Parse(sRow[15]);
		m_iMusoSkillID = int.Parse(sRow[16]);
        m_iSkillAID = int.Parse(sRow[17]);
        m_iSkillBID = int.Parse(sRow[18]);
        m_iSkillCID = int.Parse(sRow[19]);
        m_iInfluenceID = int.Parse(sRow[20]);
        // The six sound columns and the shop effect column are quote-stripped in the same way as
        // the model name.
        m_sSFX1 = sRow[21].Replace("\"", string.Empty);
        m_sSFX2 = sRow[22].Replace("\"", string.Empty);
        m_sSFX3 = sRow[23].Replace("\"", string.Empty);
        m_sSFX4 = sRow[24].Replace("\"", string.Empty);
        m_sSFX5 = sRow[25].Replace("\"", string.Empty);
        m_sSFX6 = sRow[26].Replace("\"", string.Empty);
        m_sShopSFX = sRow[27].Replace("\"", string.Empty);
	}
}

public class CItemTable : GUtTableLoader
{
    public Dictionary<int, ItemTableEntry> m_mapEntry = new Dictionary<int, ItemTableEntry>();

    /// <summary>
    /// For a key that is already in the map, this returns null and leaves the first entry
    /// untouched. Otherwise the new entry is put in the map before it is returned.
    /// </summary>
    protected override GUtTableEntry _MakeEntry(int iKey)
    {
        if (m_mapEntry.ContainsKey(iKey))
            return null;
        
        var entry = new ItemTableEntry();
        m_mapEntry.Add(iKey, entry);
        return entry;
    }

    /// <summary>
    /// Both bounds are inclusive: 30901 and 30999 return true, while 30900 and 31000 return false.
    /// </summary>
    public static bool IsSuitItem(int itemId)
    {
        return itemId >= 30901 && itemId <= 30999;
    }
}
