using UnityEngine;
using System.Collections.Generic;

// item table column Type
public enum EItemType
{
	EQUIP = 1,		// weapon
	ARMOR,
	ITEM,			// stacks; PartID as EItemPart
}

// item table column PartID
public enum EItemPart
{
	IP_HP = 0,
	IP_ANGRY,
	IP_KNIGHT,
	IP_FOOT = 5,	// ARMOR part 5: horse
}

public class ItemSets
{
	public int m_iItemID = 0;				// ItemID
	public int m_iItemType = 0;				// ItemType
	public int m_iItemPart = 0;				// ItemPart
	public int m_iItemSet = 0;				// ItemSet
	public int m_iCount = 0;				// Count

	public ItemSets(int id, int type, int part, int set_id, int count)
	{
		m_iItemID = id;
		m_iItemType = type;
		m_iItemPart = part;
		m_iItemSet = set_id;
		m_iCount = count;
	}
}

public class CItemBag
{
	/// <summary>
	/// Keyed by item id; one ItemSets per id carries its count.
	/// </summary>
	public Dictionary<int, ItemSets> m_mapItems = new Dictionary<int, ItemSets>(); 			// itemID-ItemSets map

	public CItemBag()
	{
	}
	
	public void Clear()
	{
		m_mapItems.Clear();
	}

	public void SaveData()
	{
		foreach (ItemSets pSet in m_mapItems.Values)
		{
			string key = "Item_" + pSet.m_iItemID;
			// Only counts are saved under "Item_<id>"; type, part and set are rebuilt from the
			// item table on load.
			MPlayerPrefab.SetInt(key, pSet.m_iCount);
		}
	}

	public void LoadData()
	{
		// Only ids present in the item table are restored; saved keys for ids no longer in it are
		// skipped.
		foreach (ItemTableEntry pEntry in CommonData.m_pItemTable.m_mapEntry.Values)
		{
			string key = "Item_" + pEntry.m_iID;

			if ( MPlayerPrefab.HasKey(key) )
			{
				SetItem(pEntry.m_iID, MPlayerPrefab.GetInt(key) );
			}
		}
	}

	// return true if there's count of item_id, otherwise return false
	// args: item_id - 키 값, count - 개수
	public bool AddItem(int item_id, int count)
	{
		// 스킬북일 경우 중복 2개 이상은 들어갈 수 없음
		if (m_mapItems.ContainsKey(item_id))
		{
			// Only ITEM type stacks; any other type already held is refused, so those stay at one
			// entry per id.
			if (m_mapItems[item_id].m_iItemType != (int)EItemType.ITEM)
				return false;

			m_mapItems[item_id].m_iCount += count;
		}
		else
		{
			if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
				return false;

			int type = CommonData.m_pItemTable.m_mapEntry[item_id].m_iType;
			int part = CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID;
			int set = CommonData.m_pItemTable.m_mapEntry[item_id].m_iSet;
			m_mapItems.Add(item_id, new ItemSets(item_id, type, part, set, count));
		}

		return true;
	}

	// return true if there's count of item_id, otherwise return false
	// args: item_id - 키 값, count - 총 개수
	public bool SetItem(int item_id, int count)
	{
		// Zero or negative counts are refused here rather than removing the item.
		if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id) || count <= 0)
			return false;

		// 추가
		if (!m_mapItems.ContainsKey(item_id))
		{
			int type = CommonData.m_pItemTable.m_mapEntry[item_id].m_iType;
			int part = CommonData.m_pItemTable.m_mapEntry[item_id].m_iPartID;
			int set = CommonData.m_pItemTable.m_mapEntry[item_id].m_iSet;
			m_mapItems.Add(item_id, new ItemSets(item_id, type, part, set, count));
		}
		else
		{
			m_mapItems[item_id].m_iCount = count;
		}

		return true;
	}

	// return true if count of removal is list as same as actual count, otherwise return false
	// args: item_id - 키 값, count - 개수
	public bool RemoveItem(int item_id, int count)
	{
		if (!m_mapItems.ContainsKey(item_id))
			return false;

		ItemSets pSets = m_mapItems[item_id];
		// Removing more than held is not refused; the count just drops to zero or below and the
		// item is deleted.
		pSets.m_iCount = (pSets.m_iCount -= count);

		// 아이템이 0개 이하면 완전 삭제
		if (pSets.m_iCount <= 0)
		{
			string key = "Item_" + pSets.m_iItemID;
			// The saved key is deleted as well, since SaveData only writes items still in the map.
			MPlayerPrefab.DeleteKey(key);
			m_mapItems.Remove(item_id);
		}

		return true;	
	}

	public bool HaveItem(int item_id)
	{
		return m_mapItems.ContainsKey(item_id);
	}

	public ItemSets GetItem(int item_id)
	{
		if (!m_mapItems.ContainsKey(item_id))
			return null;

		return m_mapItems[item_id];
	}

	/// <summary>
	/// The best item is the one with the highest id for the part; 0 means none is held.
	/// </summary>
	private int _GetBestItemOfPart(int part_id)
	{
		ItemSets pResult = null;

		foreach (ItemSets pSet in m_mapItems.Values)
		{
			if (pSet.m_iItemType == (int)(EItemType.ITEM) &&
				pSet.m_iItemPart == part_id)
			{
				if (pResult == null)
					pResult = pSet;
				else if (pResult.m_iItemID < pSet.m_iItemID)
					pResult = pSet;
			}
		}

		if (pResult == null)
			return 0;

		return pResult.m_iItemID;
	}

	public int GetBestHealthItem()
	{
		int iItemID = _GetBestItemOfPart((int)EItemPart.IP_HP);

		// With no held item of the part, the fallback id comes from the misc table row 11001.
		if (iItemID == 0)
			return CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[9];

		return iItemID;
	}

	public int GetBestAngryGaugeItem()
	{
		int iItemID = _GetBestItemOfPart((int)EItemPart.IP_ANGRY);

		if (iItemID == 0)
			return CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[10];

		return iItemID;
	}

	public int GetBestKnightGaugeItem()
	{
		int iItemID = _GetBestItemOfPart((int)EItemPart.IP_KNIGHT);

		if (iItemID == 0)
			return CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[11];

		return iItemID;
	}

	public int GetWeaponCount(int weapon_type)
	{
		int iResult = 0;

		foreach (ItemSets pSet in m_mapItems.Values)
		{
			if (pSet.m_iItemType == (int)(EItemType.EQUIP) &&
				pSet.m_iItemPart == weapon_type)
			{
				++iResult;
			}
		}

		return iResult;
	}

	// 1. 풀 세트 여부
	public bool HaveArmorSet(int set_id)
	{
		int iBit = 0;

		foreach (ItemSets pSet in m_mapItems.Values)
		{
			if (pSet.m_iItemType == (int)(EItemType.ARMOR) &&
				pSet.m_iItemSet == set_id)
			{
				// 슈트의 경우 하나라도 있으면 세트 처리
				if (CItemTable.IsSuitItem(pSet.m_iItemID))
				{
					return true;
				}

				// Each armor part sets one bit; 15 means parts 0 to 3 are all held, e.g. 1|2|4|8 =
				// 15.
				iBit |= 1 << pSet.m_iItemPart;
			}
		}

		if (iBit == 15)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public int GetHorseCount()
	{
		int iResult = 0;

		foreach (ItemSets pSet in m_mapItems.Values)
		{
			if (pSet.m_iItemType == (int)(EItemType.ARMOR) &&
				pSet.m_iItemPart == (int)(EItemPart.IP_FOOT))
			{
				++iResult;
			}
		}

		return iResult;
	}
}
