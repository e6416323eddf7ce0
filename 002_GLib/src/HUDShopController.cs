/*
 * Builds and draws a pausing shop overlay whose rows come from the HUD shop store table.
 * OpenHUDShop stores the player, rebuilds m_vShowcase, pauses the game and records a part ID that
 * the next OnGUI pass turns into a scroll jump. The scroll menu found in Awake calls back three
 * times per GUI pass: Begin clears every entry's visible flag, the per-cell callback draws a row
 * and marks it visible, and End drops the icons of rows that were not drawn, so icons are loaded
 * lazily. The Buy, Use and Equip buttons go through _BuyItem, _UseItem and _EquipItem, each of
 * which does nothing while the menu is being dragged.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDShopController : MonoBehaviour
{
	/// <summary>
	/// Scroll cells draw at this depth and the background in OnGUI at one more; in Unity a lower
	/// depth is drawn on top, so entries appear over the background.
	/// </summary>
	private const int HUDShopGUIDepth = -2147483640;
	
	public GUISkin guiSkin;
	public Rect m_BackgroundPos = new Rect(21,0,586,768);
	public Texture[] TBackground;
	public Texture tExtraBtn;
		/// <summary>
		/// Position and size are overwritten in every OnGUI pass when the EU operator is active.
		/// </summary>
		private Rect rExtraBtn = new Rect(0,0,266,307);
	
	private CUIScrollMenu m_uiShopScrollMenu;
	private ScrollPoints m_pScrollPoints;
	/// <summary>
	/// Reused by _DrawTexture so that no new Rect is built per draw.
	/// </summary>
	private Rect m_rTempRect = new Rect();
	
	public Texture TShopEntry;
	public Texture TChainsTexture;
	public Texture TShopIconCover;
	
	public Texture TShowcaseItemCount;
	public Texture TShowcaseItemNumber;
	public Texture[] TShowcaseCostIcon;
	
	/// <summary>
	/// Index equals the scroll menu row index; rebuilt only by _InitShopList.
	/// </summary>
	List<CShowcaseEntry> m_vShowcase = new List<CShowcaseEntry>();

	Vector2 m_vShopEntryPos = new Vector2(0,0);
	Vector2 m_vChainsTexturePos = new Vector2(112,195);
	
	Rect m_rItemName = new Rect(138,14,370,26);
	Rect m_rIconRect = new Rect(18,18,110,110);
	Rect m_rIconCoverRect = new Rect(5,8,130,130);
	Rect m_rStateRect = new Rect(17,96,120,42);
	Rect m_rLvLimit = new Rect(140,39,0,0);
	Rect m_rCostIcon = new Rect(271,35,36,30);
	Rect m_rCost = new Rect(310,39,0,0);
	Rect m_rItemTip = new Rect(140,63,200,60);
	Rect m_rItemNums = new Rect(91,61,58,58);
	Rect m_rItemCount = new Rect(368,70,64,64);
	Rect m_rLButton = new Rect(55,135,160,60);
	Rect m_rRButton = new Rect(230,135,160,60);

	PauseController pPauseController;
	/// <summary>
	/// Looks up the "PauseController" object once and caches its component; stays null while that
	/// object is absent.
	/// </summary>
	private PauseController PauseCtrl
	{
		get
		{
			if(pPauseController==null)
			{
				GameObject obj = GameObject.Find("PauseController");
				if(obj)
					pPauseController = obj.GetComponent<PauseController>();
			}
			return pPauseController;
		}
	}
	
	HUDController pHUDController;
	HUDController HUDCtrl
	{
		get
		{
			if(pHUDController==null)
			{
				GameObject obj = GameObject.Find("Controller");
				if(obj)
					pHUDController = obj.GetComponent<HUDController>();
			}
			return pHUDController;
		}
	}
	
	CMainPlayer m_PC;
	/// <summary>
	/// OpenHUDShop sets m_PC directly, so the tag lookup is only used before that; _UseItem,
	/// _BuyItem and _EquipItem read m_PC without this getter.
	/// </summary>
	private CMainPlayer PC
	{
		get
		{
			if(m_PC==null)
			{
				GameObject pObj = GameObject.FindGameObjectWithTag("main_control");
				if(pObj)
				m_PC = pObj.GetComponent<MainController>().GetPlayer();
			}
			return m_PC;
		}
	}
	
	void OnDestroy()
	{
		for(int i=0;i!=m_vShowcase.Count;i++)
		{
			m_vShowcase[i].m_tIcon = null;
		}
		m_vShowcase.Clear();
				
		MRelease.ClearAllObjectPoint(this);
	}
	
	void Awake()
	{
		// Replaces fonts and textures from this resource path before the scroll objects are wired
		// up.
		CUICommon.AutoReplaceAllFontsAndTextures(this, "ScenePageData/ShopPage/ENG/");
		
		m_uiShopScrollMenu = (CUIScrollMenu)GameObject.Find("ShopScrollMenu").GetComponent("CUIScrollMenu");
		m_uiShopScrollMenu.m_fnOnGUIBegin = OnShopScrollMenuGUIBegin;
		m_uiShopScrollMenu.m_fnOnGUI = OnShopScrollMenuGUI;
		m_uiShopScrollMenu.m_fnOnGUIEnd = OnShopScrollMenuGUIEnd;
		
		m_pScrollPoints = GameObject.Find("ScrollPoints").GetComponent<ScrollPoints>();
		// Places the scroll indicator 5 units right of the background's right edge: 21 + 586 + 5 =
		// 612.
		m_pScrollPoints.m_Position.x = m_BackgroundPos.xMax + 5;
		m_pScrollPoints.m_Position.y = CUICommon.BaseY/2-80;
		m_pScrollPoints.guiDepth = HUDShopGUIDepth;
	}
	
	void Start () 
	{
		if( CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
		{
			tExtraBtn =  Resources.Load("ScenePageData/MainPage/OperatorBased/EU/thumbr-T") as Texture2D;
		}	
			
	}
	
	/// <summary>
	/// Store rows are skipped when their item ID is not in the item table or m_iEnable is 0; the
	/// name and tip stay unset when the name table lacks the item's name ID.
	/// </summary>
	void _InitShopList()
	{
		m_vShowcase.Clear();
		foreach(StoreTableEntry pStore in CommonData.m_pStoreTable.m_vHUDShop)
		{
			if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(pStore.m_iItemID))
				continue;
            if (pStore.m_iEnable == 0)
                continue;
			CShowcaseEntry pEntry = new CShowcaseEntry();
			ItemTableEntry pItem = CommonData.m_pItemTable.m_mapEntry[pStore.m_iItemID];
			if(CommonData.m_pItemNameTable.m_mapEntry.ContainsKey(pItem.m_iNameID))
			{
				ItemNameTableEntry pItemName = CommonData.m_pItemNameTable.m_mapEntry[pItem.m_iNameID];
				pEntry.m_sName = pItemName.m_sName;
				pEntry.m_sTip = pItemName.m_sTip;
			}
			pEntry.m_sItemNumber = pStore.m_iNums.ToString();
			pEntry.m_sIcon = pItem.m_sIcon;
			pEntry.m_iStoreID = pStore.m_iID;
			pEntry.m_iItemID = pStore.m_iItemID;
			pEntry.m_iType = pStore.m_iType;
			pEntry.m_iPart = pItem.m_iPartID;
			pEntry.m_iState = (int)_GetItemState(pStore);
			// Store money types start at 1 (1 is silver in _BuyItem), so subtracting 1 gives an
			// index into TShowcaseCostIcon.
			pEntry.m_iMoneyType = pStore.m_iMoneyType-1;
			pEntry.m_sItemCount = PC.GetItemCount(pStore.m_iItemID).ToString();
			pEntry.m_sLvLimit = CommonData.UIContent(1103) + " " + pStore.m_iLvLimit;
			// Type 5 uses the currency format; others use "N0", e.g. 1500 becomes "1,500" with
			// group separators of the current culture.
			if( pStore.m_iType == 5)  //card
				pEntry.m_sCost = pStore.m_fCost.ToString("C");
			else
				pEntry.m_sCost = pStore.m_fCost.ToString("N0");
			m_vShowcase.Add(pEntry);
		}
		// The row count must be set before Initialize so the menu sizes itself to the new list.
		m_uiShopScrollMenu.m_iRowCount = m_vShowcase.Count;
		m_uiShopScrollMenu.Initialize();		
	}
	
	/// <summary>
	/// Equipped beats owned, and both beat the store's own m_iState values 1 to 4; any other value
	/// yields eNone. _DrawShopEntry uses the enum's integer value to pick a label.
	/// </summary>
	STORE_ITEM_STATE _GetItemState(StoreTableEntry store_item)
	{
		STORE_ITEM_STATE eState = STORE_ITEM_STATE.eNone;
		if(PC.IsEquiped(store_item.m_iItemID) || PC.IsEquippedItem(store_item.m_iItemID))
		{
			eState = STORE_ITEM_STATE.eEquipped;
		}
		else if(PC.HaveItem(store_item.m_iItemID))
		{
			eState = STORE_ITEM_STATE.eOwned;
		}
		else if(store_item.m_iState==1)
		{
			eState = STORE_ITEM_STATE.eSale;
		}
		else if(store_item.m_iState==2)
		{
			eState = STORE_ITEM_STATE.eLimitedTime;
		}
		else if(store_item.m_iState==3)
		{
			eState = STORE_ITEM_STATE.eNew;
		}
		else if(store_item.m_iState==4)
		{
			eState = STORE_ITEM_STATE.eEvent;
		}
		return eState;
	}
	
	/// <summary>
	/// Part 1 jumps to row 1, part 2 to row 2, part 3 to the last row; other IDs leave the position
	/// unchanged.
	/// </summary>
	void _InitMenuRow(int item_part_id)
	{
		switch(item_part_id)
		{
		case 1:
			m_uiShopScrollMenu.GotoRow(1,float.MaxValue);
			break;
		case 2:
			m_uiShopScrollMenu.GotoRow(2,float.MaxValue);
			break;
		case 3:
			m_uiShopScrollMenu.GotoRow(m_vShowcase.Count-1,float.MaxValue);
			break;
		}
	}
	
	public bool m_bCanShop = true;
	void Update () 
	{
		// Pulls the menu back onto the last row when its index runs past the list, e.g. after a
		// shorter list is rebuilt.
		if(m_uiShopScrollMenu.iRowIdx>=m_vShowcase.Count)
		{
			m_uiShopScrollMenu.GotoRow(m_vShowcase.Count-1,float.MaxValue);
		}
		// The indicator shows at most 10 points; with 25 entries it is reset as (10, 25, row).
		if(m_vShowcase.Count<=10)
		{
			m_pScrollPoints.Reset(m_vShowcase.Count,m_vShowcase.Count,m_uiShopScrollMenu.iRowIdx);
		}
		else
		{
			m_pScrollPoints.Reset(10,m_vShowcase.Count,m_uiShopScrollMenu.iRowIdx);
		}
	}
	
	#region Handle Open/Close HUD Shop UI

	int m_iStartIndex;
	/// <summary>
	/// Returns false and changes nothing when pc is null; the starting part ID is only consumed
	/// later by OnGUI.
	/// </summary>
	public bool OpenHUDShop(int item_part_id,CMainPlayer pc)
	{
		if(pc==null)
		{
			return false;
		}
		m_PC = pc;
		m_iStartIndex = item_part_id;
		_InitShopList();
		PauseCtrl.PauseGame(true,true);
		CUICommon.SetLetterBoxAlphs(1.0f);
		return true;
	}
	
	public void CloseHUDShop()
	{
		// The game is unpaused only while the player has HP left; at 0 HP it stays paused.
		if(PC.HP>0)
		{
			PauseCtrl.PauseGame(false,true);
		}
	}
	#endregion
	
	private void OnGUI()
	{
		if(guiSkin!=null)
			GUI.skin = guiSkin;
		GUI.depth = HUDShopGUIDepth+1;
		GUI.matrix = CUICommon.GUIMatrix;
		// One-shot jump: resetting to 0 keeps later GUI passes from forcing the row again.
		if(m_iStartIndex>0)
		{
			_InitMenuRow(m_iStartIndex);
			m_iStartIndex = 0;
		}
		// A half-opaque mask over the whole screen, then an opaque 450-wide strip right of the
		// first background texture.
		CUICommon.DrawMask(new Rect(0,0,CUICommon.BaseX,CUICommon.BaseY),0.5f);
		CUICommon.DrawMask(new Rect(m_BackgroundPos.x+TBackground[0].width,m_BackgroundPos.y,450,m_BackgroundPos.height),1.0f);
		CUICommon.DrawTexture(TBackground[0],new Vector2(m_BackgroundPos.x,m_BackgroundPos.y));
		CUICommon.DrawTexture(TBackground[1],new Vector2(m_BackgroundPos.x+518,m_BackgroundPos.y));
		if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_EU)
		{
			// Fixed position with the texture's own size; an invisible button over the same rect
			// registers the press.
			rExtraBtn.x = 840;
			rExtraBtn.y = 580;
			rExtraBtn.width= tExtraBtn.width;
			rExtraBtn.height = tExtraBtn.height;
			GUI.DrawTexture(rExtraBtn, tExtraBtn);	
			if(GUI.Button(rExtraBtn,string.Empty, GUIStyle.none))
			{
				EUAdPlayer.Instance.ButtonRegister();
			}
		}
	}
	
	void OnShopScrollMenuGUIBegin()
	{
		for(int i=0;i!=m_vShowcase.Count;i++)
		{
			m_vShowcase[i].m_bVisible = false;
		}
	}
	
	void OnShopScrollMenuGUI(int iColIdx,int iRowIdx)
	{
		if(guiSkin!=null)
			GUI.skin = guiSkin;
		GUI.depth = HUDShopGUIDepth;
		bool isSelected = false;
		// Selected means the same column and one of three rows starting at the menu's row, e.g.
		// row index 4 selects rows 4, 5 and 6 at full opacity; others are drawn at half.
		if(iColIdx==m_uiShopScrollMenu.iColIdx&&iRowIdx>=m_uiShopScrollMenu.iRowIdx&&iRowIdx<=m_uiShopScrollMenu.iRowIdx+2)
		{
			isSelected = true;
		}
		
		Color gui_color = Color.white;
		gui_color.a = isSelected?1f:0.5f;
		GUI.color = gui_color;
		// Chains are drawn under every row but the last, linking each to the next.
		if(iRowIdx < m_vShowcase.Count-1)
		{
			_DrawTexture(TChainsTexture,m_vChainsTexturePos);
		}
		_DrawShopEntry(iColIdx,iRowIdx,isSelected);
	}
	
	void OnShopScrollMenuGUIEnd()
	{
		// Icons of rows not drawn this pass are released and reloaded by _DrawShopEntry when the
		// row shows again.
		for(int i=0;i!=m_vShowcase.Count;i++)
		{
			if(!m_vShowcase[i].m_bVisible)
			{
				if(m_vShowcase[i].m_tIcon)
					m_vShowcase[i].m_tIcon = null;
			}
		}
	}
	
	
	void _DrawShopEntry(int iColIdx, int iRowIdx, bool isSelected)
	{
		if(iRowIdx>=m_vShowcase.Count) 
			return;
		CShowcaseEntry pEntry = m_vShowcase[iRowIdx];
		pEntry.m_bVisible = true;
		// Icons load only while the menu is not being dragged, so a row scrolled in mid-drag stays
		// without an icon until the drag ends; a missing resource falls back to "B0008".
		if(!m_uiShopScrollMenu.bDragged && pEntry.m_tIcon==null)
		{
			
			pEntry.m_tIcon = (Texture2D)Resources.Load(pEntry.m_sIcon,typeof(Texture2D));
			if(pEntry.m_tIcon==null)
			{
				pEntry.m_tIcon = (Texture2D)Resources.Load("B0008",typeof(Texture2D));
			}
		}
		_DrawTexture(TShopEntry,m_vShopEntryPos);
		if(pEntry.m_tIcon)
		{
			GUI.DrawTexture(m_rIconRect,pEntry.m_tIcon);
		}
		GUI.DrawTexture(m_rIconCoverRect,TShopIconCover);
		if(pEntry.m_sItemNumber!=string.Empty)
		{
			// The pack size shows as e.g. "x5" and is hidden when it is 1; the owned count is
			// drawn beside it.
			if(pEntry.m_sItemNumber!="1")
				CUICommon.DrawLabel(m_rItemNums,"x"+pEntry.m_sItemNumber,"SmallcaseItemCount");
			GUI.DrawTexture(m_rItemCount,TShowcaseItemCount);
			CUICommon.DrawLabel(m_rItemCount,pEntry.m_sItemCount,"SmallcaseItemCount");
		}
		CUICommon.DrawLabel(m_rItemName,pEntry.m_sName,"SmallcaseName");
		if(pEntry.m_iState>0)
		{
			if(!(pEntry.m_iType == 4 && pEntry.m_iState == 2))
			{
				// The label key is 1200 + state - 1, e.g. state 2 reads key 1201; it is skipped
				// for type 4 items in state 2 and when the key is absent.
				if(CommonData.m_pUIContentTable.m_mapEntry.ContainsKey(1200+pEntry.m_iState-1))
					CUICommon.DrawLabel(m_rStateRect,CommonData.m_pUIContentTable.m_mapEntry[1200+pEntry.m_iState-1].m_Text,"SmallcaseState");
			}
		}
		CUICommon.DrawLabel(m_rLvLimit,pEntry.m_sLvLimit,"SmallcaseLvLimit");
		// Only the upper bound is checked before indexing the cost icons.
		if(pEntry.m_iMoneyType < TShowcaseCostIcon.Length)
		{
			GUI.DrawTexture(m_rCostIcon,TShowcaseCostIcon[pEntry.m_iMoneyType]);
		}
		CUICommon.DrawFlexibleLabel(m_rCost,pEntry.m_sCost,"SmallcaseCost");
		CUICommon.DrawLabel(m_rItemTip,pEntry.m_sTip,"SmallcaseTip");
		if(isSelected)
		{
			// Part 0 shows an Equip button, others a Use button; _EquipItem acts only on part 0.
			if(pEntry.m_iPart<1)
			{
				if(GUI.Button(m_rLButton,string.Empty,"EquipBtn"))
				{
					if(m_bCanShop)
					{
						_EquipItem(pEntry.m_iStoreID,pEntry.m_iItemID);
					}
				}
			}
			else
			{
				if(GUI.Button(m_rLButton,string.Empty,"UseBtn"))
				{
					if(m_bCanShop)
					{
						_UseItem(pEntry.m_iItemID);
						// The owned count text is refreshed right after the action so the row
						// shows the new amount.
						pEntry.m_sItemCount = PC.GetItemCount(pEntry.m_iItemID).ToString();
					}
				}
			}
			
			if(GUI.Button(m_rRButton,string.Empty,"BuyBtn"))
			{
				if(m_bCanShop)
				{
					_BuyItem(pEntry.m_iStoreID);
					pEntry.m_sItemCount = PC.GetItemCount(pEntry.m_iItemID).ToString();
				}
			}
		}
	}
	void _DrawTexture(Texture tex,Vector2 pos)
	{
		if(tex)
		{
			m_rTempRect.x = pos.x;
			m_rTempRect.y = pos.y;
			m_rTempRect.width = tex.width;
			m_rTempRect.height = tex.height;
			GUI.DrawTexture(m_rTempRect,tex);
		}
	}
	
	/// <summary>
	/// Refuses when dragging, when the item is unknown, or when the gauge the item refills is
	/// already full: part 0 checks HP, part 1 the anger gauge, part 2 the knight gauge.
	/// </summary>
	void _UseItem(int item_id)
	{
		if(m_uiShopScrollMenu.bDragged)
		{
			return;
		}
		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
		{
			return;
		}
		ItemTableEntry pItem = CommonData.m_pItemTable.m_mapEntry[item_id];
		if((pItem.m_iPartID==0 && m_PC.HP == m_PC.MaxHP)
			||(pItem.m_iPartID==1 && m_PC.AngerGauge == m_PC.AngerGaugeMax)
			||(pItem.m_iPartID==2 && m_PC.KnightGauge == m_PC.KnightGaugeMax))
		{
			return;
		}
		bool bUse = PC.UseItem(pItem.m_iID);
		if(bUse)
		{
			// Parts 0 to 2 are the ones the HUD counts; item 10201 also asks a parent object to
			// close the shop.
			if(pItem.m_iPartID<3 && HUDCtrl)
			{
				HUDCtrl.ChangeItemCount(pItem.m_iID);
			}
			if(pItem.m_iID==10201)
			{
				SendMessageUpwards("CloseHUDShop", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	/// <summary>
	/// Checks the level limit first (popup 100002), then charges the currency chosen by
	/// m_iMoneyType: 1 silver, 2 gold, 3 money, 4 friend points, with the cost truncated to int.
	/// </summary>
	void _BuyItem(int store_id)
	{
		if(m_uiShopScrollMenu.bDragged)
		{
			return;
		}
		if(!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
		{
			return;
		}
		StoreTableEntry pItem = CommonData.m_pStoreTable.m_mapEntry[store_id];
		if(m_PC.LV < pItem.m_iLvLimit)
		{
			CUISystemMsg.Popup(100002);
			return;
		}
		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(pItem.m_iItemID))
		{
			return;
		}
		ItemTableEntry pReal = CommonData.m_pItemTable.m_mapEntry[pItem.m_iItemID];
		bool bCanBuy = false;
		// 1 - Silver
		if(pItem.m_iMoneyType==1 && m_PC.Silver >= pItem.m_fCost)
		{
			m_PC.ExpendSilver((int)pItem.m_fCost);
			bCanBuy = true;
		}
		else if(pItem.m_iMoneyType==2 && m_PC.Gold >= pItem.m_fCost)
		{
			m_PC.ExpendGold((int)pItem.m_fCost);
			bCanBuy = true;
		}
		else if(pItem.m_iMoneyType == 3 && m_PC.Money >= pItem.m_fCost)
		{
			m_PC.ExpendMoney((int)pItem.m_fCost);
			bCanBuy=true;
		}
		else if(pItem.m_iMoneyType == 4 && m_PC.FriendPoint >= pItem.m_fCost)
		{
			m_PC.ExpendFrinedPoint((int)pItem.m_fCost);
			bCanBuy=true;
		}
		if(bCanBuy)
		{
			// A successful purchase adds the store row's quantity to the bag and saves the player
			// at once.
			m_PC.m_pItemBag.AddItem(pReal.m_iID,pItem.m_iNums);
			m_PC.SaveData();
			// Types 4 and up are logged through the PlayerRecord object or, without it, by
			// incrementing a stored "Expend_<store ID>" counter.
			if(pItem.m_iType >= 4)
			{
				GameObject pLog = GameObject.Find("PlayerRecord");
				if(pLog)
					pLog.GetComponent<MPlayerRecord>().ExpendLog(pItem);
				else
				{
					string key = "Expend_" + pItem.m_iID;
					MPlayerPrefab.SetInt(key,MPlayerPrefab.GetInt(key)+1 );
				}
			}
		}
		else
		{
			// 100001 is the general failure popup; the INC operator uses a separate popup per
			// payment type.
			int iPopupID = 100001;
			if(CommonData.Operator == CommonData.OPERATOR.OPERATOR_INC)
			{
				switch(pItem.m_iMoneyType)
				{
				case (int)PAYMENT_TYPE.ePaySilver:
					iPopupID = 100202;
					break;
				case (int)PAYMENT_TYPE.ePayMoney:
					iPopupID = 100203;
					break;
				case (int)PAYMENT_TYPE.ePayFriendPoint:
					iPopupID = 100204;
					break;
				}
			}
			CUISystemMsg.Popup(iPopupID);
		}
		// The HUD item count is refreshed for parts 0 to 2 whether or not the purchase went
		// through.
		if(pReal.m_iPartID<3 && HUDCtrl)
		{
			HUDCtrl.ChangeItemCount(pReal.m_iID);
		}
	}
	/// <summary>
	/// Only part 0 items can be equipped; afterwards every entry's state is recomputed because the
	/// equipped marker may have moved to another row.
	/// </summary>
	void _EquipItem(int store_id,int item_id)
	{
		if(m_uiShopScrollMenu.bDragged)
		{
			return;
		}
		if(!CommonData.m_pStoreTable.m_mapEntry.ContainsKey(store_id))
		{
			return;
		}
		if(!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
		{
			return;
		}
		ItemTableEntry pItem = CommonData.m_pItemTable.m_mapEntry[item_id];
		if(pItem.m_iPartID!=0)
		{
			return;
		}
		m_PC.EquipItem(pItem);
		if(HUDCtrl)
		{
			HUDCtrl.EquipHealthItem(pItem.m_iID);
		}
		for(int i=0;i!=m_vShowcase.Count;i++)
		{
			if(CommonData.m_pStoreTable.m_mapEntry.ContainsKey(m_vShowcase[i].m_iStoreID))
				m_vShowcase[i].m_iState = (int)_GetItemState(CommonData.m_pStoreTable.m_mapEntry[m_vShowcase[i].m_iStoreID]);
		}
	}
}
