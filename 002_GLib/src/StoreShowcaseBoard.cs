/*
 * Holds the data and drawing hooks for a store display, and turns store table rows into entries
 * sorted into per-type lists. StoreTable builds one StoreTableEntry per key through _MakeEntry;
 * each entry fills itself from a row in _Update, and ComputerOrderCount then sorts the entries
 * into six lists by m_iType. StoreShowcaseBoard draws nothing itself: each OnGUI pass it applies
 * the skin and depth, then runs whichever of its three callbacks are set. CShowcaseEntry is a
 * plain record for one displayed item.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Starts with m_iType 1 and empty parameter lists, so the lists are never null on a new instance.
/// </summary>
public class CShowcaseEntry
{
	public string m_sName;

	public string m_sIcon;

	public Texture2D m_tIcon;

	public int m_iType = 1;

	public int m_iStoreID;

	public int m_iItemID;

	public int m_iPart;

	public string m_sItemNumber = string.Empty;

	public string m_sItemCount;

	public string m_sNewCount = string.Empty;

	public string m_sLvLimit;

	public int m_iState;

	public string m_sCost;

	public int m_iMoneyType;

	public string m_sOriginalPrice = string.Empty;

	public bool m_bIconCover;

	public string m_sTip;

	public bool m_bOwner;

	public bool m_bLocked;

	public bool m_bVisible;

	public List<string> m_vBaseParams = new List<string>();

	public List<string> m_vParams = new List<string>();

	public List<string> m_vCompare = new List<string>();

	public List<bool> m_vPlus = new List<bool>();
}

public class StoreShowcaseBoard : MonoBehaviour
{
	public int guiDepth;

	public GUISkin guiSkin;

	public Action m_fnOnGUIBegin;

	public Action m_fnOnGUI;

	public Action m_fnOnGUIEnd;

	private void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}

	private void Start()
	{
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/ShopPage/ENG/");
	}

	private void Update()
	{
	}

	private void OnGUI()
	{
		// The skin is only replaced when one is assigned; otherwise the current GUI.skin stays in
		// use.
		if ((bool)guiSkin)
		{
			GUI.skin = guiSkin;
		}
		GUI.depth = guiDepth;
		// The callbacks run in a fixed order (begin, main, end), and any that is null is skipped.
		if (m_fnOnGUIBegin != null)
		{
			m_fnOnGUIBegin();
		}
		if (m_fnOnGUI != null)
		{
			m_fnOnGUI();
		}
		if (m_fnOnGUIEnd != null)
		{
			m_fnOnGUIEnd();
		}
	}
}
public class StoreTableEntry : GUtTableEntry, IComparable
{
	public int m_iID;

	public int m_iItemID;

	public int m_iType;

	public int m_iPartID;

	public int m_iLvLimit;

	public int m_iNums;

	public int m_iOrderID;

	public int m_iMoneyType;

	public float m_fCost;

	public float m_fOriginalCost;

	public int m_iState;

	public int m_iEnable;

	public int m_iOriginalNums;

	/// <summary>
	/// Expects at least 12 columns; int.Parse and float.Parse throw on missing or non-numeric cells.
	/// </summary>
	public override void _Update(string[] sRow)
	{
		m_iID = int.Parse(sRow[0]);
		m_iItemID = int.Parse(sRow[1]);
		m_iType = int.Parse(sRow[2]);
		m_iPartID = int.Parse(sRow[3]);
		m_iLvLimit = int.Parse(sRow[4]);
		m_iNums = int.Parse(sRow[5]);
		m_iOrderID = int.Parse(sRow[6]);
		m_iMoneyType = int.Parse(sRow[7]);
		m_fCost = float.Parse(sRow[8], System.Globalization.CultureInfo.InvariantCulture);
		m_iState = int.Parse(sRow[9]);
		m_iEnable = int.Parse(sRow[10]);
		m_fOriginalCost = float.Parse(sRow[11], System.Globalization.CultureInfo.InvariantCulture);
		// For type 5 the original cost is truncated into the count, so a cost cell of "120.7"
		// gives 120; any other type copies m_iNums.
		m_iOriginalNums = ((m_iType != 5) ? m_iNums : ((int)m_fOriginalCost));
	}

	/// <summary>
	/// Orders entries by m_iOrderID alone, so equal order IDs compare as 0. A null argument, or one
	/// that is not a StoreTableEntry, throws.
	/// </summary>
	public int CompareTo(object obj)
	{
		StoreTableEntry storeTableEntry = (StoreTableEntry)obj;
		if (m_iOrderID < storeTableEntry.m_iOrderID)
		{
			return -1;
		}
		if (m_iOrderID > storeTableEntry.m_iOrderID)
		{
			return 1;
		}
		return 0;
	}
}
public class StoreTable : GUtTableLoader
{
	public int m_iOrderCount;

	public Dictionary<int, StoreTableEntry> m_mapEntry = new Dictionary<int, StoreTableEntry>();

	public List<StoreTableEntry> m_vWeapon = new List<StoreTableEntry>();

	public List<StoreTableEntry> m_vArmor = new List<StoreTableEntry>();

	public List<StoreTableEntry> m_vHorse = new List<StoreTableEntry>();

	public List<StoreTableEntry> m_vItem = new List<StoreTableEntry>();

	public List<StoreTableEntry> m_vBank = new List<StoreTableEntry>();

	public List<StoreTableEntry> m_vHUDShop = new List<StoreTableEntry>();

	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		StoreTableEntry storeTableEntry = new StoreTableEntry();
		// Dictionary.Add throws if the same key is made twice.
		m_mapEntry.Add(iKey, storeTableEntry);
		return storeTableEntry;
	}

	/// <summary>
	/// Rebuilds the six lists from scratch on each call, but m_iOrderCount is never reset, so it
	/// keeps the largest order ID seen across all calls.
	/// </summary>
	public void ComputerOrderCount()
	{
		m_vWeapon.Clear();
		m_vArmor.Clear();
		m_vHorse.Clear();
		m_vItem.Clear();
		m_vBank.Clear();
		m_vHUDShop.Clear();
		foreach (StoreTableEntry value in m_mapEntry.Values)
		{
			if (value.m_iType == 1)
			{
				// An order ID below the current count is inserted at that index, and any other is
				// appended. The result depends on enumeration order: IDs 2, 0, 1 give [2], then
				// [0,2], then [0,1,2].
				if (value.m_iOrderID < m_vWeapon.Count)
				{
					m_vWeapon.Insert(value.m_iOrderID, value);
				}
				else
				{
					m_vWeapon.Add(value);
				}
			}
			else if (value.m_iType == 2)
			{
				if (value.m_iOrderID < m_vArmor.Count)
				{
					m_vArmor.Insert(value.m_iOrderID, value);
				}
				else
				{
					m_vArmor.Add(value);
				}
			}
			else if (value.m_iType == 3)
			{
				if (value.m_iOrderID < m_vHorse.Count)
				{
					m_vHorse.Insert(value.m_iOrderID, value);
				}
				else
				{
					m_vHorse.Add(value);
				}
			}
			else if (value.m_iType == 4)
			{
				if (value.m_iOrderID < m_vItem.Count)
				{
					m_vItem.Insert(value.m_iOrderID, value);
				}
				else
				{
					m_vItem.Add(value);
				}
			}
			else if (value.m_iType == 5)
			{
				if (value.m_iOrderID < m_vBank.Count)
				{
					m_vBank.Insert(value.m_iOrderID, value);
				}
				else
				{
					m_vBank.Add(value);
				}
			}
			else if (value.m_iType == 6)
			{
				if (value.m_iOrderID < m_vHUDShop.Count)
				{
					m_vHUDShop.Insert(value.m_iOrderID, value);
				}
				else
				{
					m_vHUDShop.Add(value);
				}
			}
			// Entries whose type is outside 1–6 join no list but still count toward m_iOrderCount.
			if (value.m_iOrderID > m_iOrderCount)
			{
				m_iOrderCount = value.m_iOrderID;
			}
		}
	}
}
