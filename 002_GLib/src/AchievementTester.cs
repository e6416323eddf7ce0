/*
 * Test scene component that builds a player and fills two draggable lists of achievement bars by
 * cloning a template bar under each list's drag point. One list is loaded through
 * LoadAchievementFromPlayerPrefs and the other through LoadUncompletedAchievementFromPlayerPrefs.
 * Start creates the player, hands it to the toast, wires both buttons and the toast's draw
 * callback, then builds both lists. The clear button wipes the player's achievements and rebuilds
 * both lists, while the toast button queues one table entry. Awake blocks until CommonData is
 * ready, and OnGUI applies the skin and walks the UI tree under this transform.
 */
using System.Collections.Generic;
using UnityEngine;


public class AchievementTester : MonoBehaviour
{
	public GUISkin m_Skin = null;	
	private CMainPlayer m_PC = null;
	private AchievementPushToast m_Achieve = null;

	public CMainPlayer PC
	{
		get { return m_PC; }
	}
	
	/// <summary>
	/// Button handlers are static, so they find the tester by its scene object name; if the object
	/// or component is missing, the click does nothing.
	/// </summary>
	private static void OnClearAllAchievementBtnClick(UITextureButton ui)
	{
		GameObject testObject = GameObject.Find("AchievementTester");
		if(testObject == null)
		{
			return;
		}

		AchievementTester pTester = testObject.GetComponent<AchievementTester>();
		if(pTester == null)
		{
			return;
		}

		pTester.PC.ClearAllAchievement();

		// Both lists are rebuilt so the bars are reloaded after the clear.
		pTester.ReflushPlayerAchievement();
		pTester.ReflushRemainingAchievement();
	}

	private static void OnTestToastBtnClick(UITextureButton ui)
	{
		GameObject testObject = GameObject.Find("AchievementTester");
		if(testObject == null)
		{
			return;
		}
		
		AchievementTester pTester = testObject.GetComponent<AchievementTester>();
		if(pTester == null)
		{
			return;
		}

		// Queues the table entry keyed 3 on the player's new-achievement list; the key must exist
		// in the map or the indexer throws.
		pTester.PC.NewAchievementList.Add(CommonData.m_pAchievementTable.m_mapEntry[3]);
	}

	/// <summary>
	/// Removes every bar under the player drag point except the child named AFirstDraw, whose own
	/// children are destroyed instead while the object itself stays.
	/// </summary>
	private void _ClearPlayerAchievementList()
	{
		GameObject pDragPoint = GameObject.Find("PlayerAchievementDragPoint");
		if(pDragPoint == null)
		{
			return;
		}
		
		for(int i = 0;i < pDragPoint.transform.childCount;i ++)
		{
			Transform pTransform = pDragPoint.transform.GetChild(i);
			if(pTransform == null)
			{
				continue;
			}
			
			if(pTransform.gameObject.name != "AFirstDraw")
			{
				// Detaching removes the child from the parent's list at once, so the next child
				// shifts into index i; decrementing i re-checks that slot instead of skipping it.
				pTransform.parent = null;
				GameObject.DestroyObject(pTransform.gameObject);
				i --;
			}
			else
			{
				while(pTransform.childCount != 0)
				{
					// Always takes child 0 because each detach shrinks childCount, which ends the
					// loop when none remain.
					Transform pTransform2 = pTransform.GetChild(0);
					pTransform2.parent = null;
					GameObject.DestroyObject(pTransform2.gameObject);
				}
			}
			
		}
	}

	/// <summary>
	/// Clears the old bars, then clones the template once per loaded entry; returns early with the
	/// list left empty if the template, drag point or its UIDragPoint is missing.
	/// </summary>
	public void ReflushPlayerAchievement()
	{
		_ClearPlayerAchievementList();		

		GameObject pTemplate = GameObject.Find("TemplateAchievementBar");
		if(pTemplate == null)
		{
			return;
		}		

		GameObject pDragPoint = GameObject.Find("PlayerAchievementDragPoint");
		if(pDragPoint == null)
		{
			return;
		}
		
		UIDragPoint pPoint = pDragPoint.GetComponent<UIDragPoint>();
		if(pPoint == null)
		{
			return;
		}
		
		List<AchievementTableEntry> achievemenList = new List<AchievementTableEntry>();		
		AchievementCheck.LoadAchievementFromPlayerPrefs(achievemenList, null);
		
		for(int i = 0;i < achievemenList.Count;i ++)
		{
			// A clone without a UIBase is still instantiated but is left unparented and
			// unpositioned.
			Transform pNewBar = GameObject.Instantiate(pTemplate.transform) as Transform;
			pNewBar.gameObject.name = "AchievementBar" + i;
			UIBase NewBar = pNewBar.gameObject.GetComponent<UIBase>();
			if(NewBar != null)
			{
				pNewBar.parent = pPoint.gameObject.transform;
				NewBar.m_Rect.x = 0;
				// Stacks bars by their own height: with height 60, bar 2 sits at y 120.
				NewBar.m_Rect.y = NewBar.m_Rect.height * (float)i;
				
				UITexture pIcon = UIBase.FindUITextureInAllChilds(NewBar.transform, "Icon");
				if(pIcon != null)
				{
					pIcon.m_Texture = Resources.Load("AchievementIcon/" + achievemenList[i].m_strIconName) as Texture2D;
				}
				
				UILabel pLabel = UIBase.FindUILabelInAllChilds(NewBar.transform, "NameLabel");
				if(pLabel != null)
				{
					pLabel.m_strCaption = achievemenList[i].m_strAchievementName;
				}
			}
			
		}
		
		// Dragging is enabled only from three entries up; with 5 entries the maximum move index is
		// 2 (count minus 3), and the position resets to 0.
		if(achievemenList.Count < 3)
		{
			pPoint.m_bAutoHDragProcess = false;
		}
		else
		{
			pPoint.m_bAutoHDragProcess = true;
			pPoint.m_iDragHMaxMoveIndex = achievemenList.Count - 3;
			pPoint.CurMoveHIndex = 0;
		}
	}

	/// <summary>
	/// Same clearing rule as the player list, applied to the remaining-list drag point.
	/// </summary>
	private void _ClearRemainingAchievementList()
	{
		GameObject pDragPoint = GameObject.Find("RemainingAchievementDragPoint");
		if(pDragPoint == null)
		{
			return;
		}
		
		for(int i = 0;i < pDragPoint.transform.childCount;i ++)
		{
			Transform pTransform = pDragPoint.transform.GetChild(i);
			if(pTransform == null)
			{
				continue;
			}
			
			if(pTransform.gameObject.name != "AFirstDraw")
			{
				pTransform.parent = null;
				GameObject.DestroyObject(pTransform.gameObject);
				i --;
			}
			else
			{
				while(pTransform.childCount != 0)
				{
					Transform pTransform2 = pTransform.GetChild(0);
					pTransform2.parent = null;
					GameObject.DestroyObject(pTransform2.gameObject);
				}
			}
			
		}
	}

	/// <summary>
	/// Mirrors ReflushPlayerAchievement but fills the remaining-list drag point from
	/// LoadUncompletedAchievementFromPlayerPrefs.
	/// </summary>
	public void ReflushRemainingAchievement()
	{
		_ClearRemainingAchievementList();		
		
		GameObject pTemplate = GameObject.Find("TemplateAchievementBar");
		if(pTemplate == null)
		{
			return;
		}		
		
		GameObject pDragPoint = GameObject.Find("RemainingAchievementDragPoint");
		if(pDragPoint == null)
		{
			return;
		}
		
		UIDragPoint pPoint = pDragPoint.GetComponent<UIDragPoint>();
		if(pPoint == null)
		{
			return;
		}
		
		List<AchievementTableEntry> achievemenList = new List<AchievementTableEntry>();		
		AchievementCheck.LoadUncompletedAchievementFromPlayerPrefs(achievemenList);
		
		for(int i = 0;i < achievemenList.Count;i ++)
		{
			Transform pNewBar = GameObject.Instantiate(pTemplate.transform) as Transform;
			pNewBar.gameObject.name = "AchievementBar" + i;
			UIBase NewBar = pNewBar.gameObject.GetComponent<UIBase>();
			if(NewBar != null)
			{
				pNewBar.parent = pPoint.gameObject.transform;
				NewBar.m_Rect.x = 0;
				NewBar.m_Rect.y = NewBar.m_Rect.height * (float)i;
				
				UITexture pIcon = UIBase.FindUITextureInAllChilds(NewBar.transform, "Icon");
				if(pIcon != null)
				{
					pIcon.m_Texture = Resources.Load("AchievementIcon/" + achievemenList[i].m_strIconName) as Texture2D;
				}
				
				UILabel pLabel = UIBase.FindUILabelInAllChilds(NewBar.transform, "NameLabel");
				if(pLabel != null)
				{
					pLabel.m_strCaption = achievemenList[i].m_strAchievementName;
				}
			}
			
		}
		
		if(achievemenList.Count < 3)
		{
			pPoint.m_bAutoHDragProcess = false;
		}
		else
		{
			pPoint.m_bAutoHDragProcess = true;
			pPoint.m_iDragHMaxMoveIndex = achievemenList.Count - 3;
			pPoint.CurMoveHIndex = 0;
		}
	}
	
	/// <summary>
	/// Spins on the main thread until CommonData reports ready; nothing else in this component runs
	/// before then.
	/// </summary>
	void Awake()
	{
		while(CommonData.ReadyToUse == false)
		{
		}
	}

	void Start()
	{	
		// Creates a fresh player object and loads its saved data before anything reads PC.
		GameObject pMainPlayer = new GameObject("MainPlayer");
		m_PC = pMainPlayer.AddComponent<CMainPlayer>();
		m_PC.LoadData();

		GameObject pPushAchieve = GameObject.Find("AchievementPushToast");
		if(pPushAchieve != null)
		{
			AchievementPushToast pToast = pPushAchieve.GetComponent<AchievementPushToast>();
			if(pToast != null)
			{
				pToast.SetPlayer(m_PC);
			}
		}
		
		Transform pTrans = null;
		pTrans = UIBase.FindAllChilds(this.transform, "ClearAllAchievementBtn");
		if(pTrans != null)
		{
			UITextureButton pButton = pTrans.gameObject.GetComponent<UITextureButton>();
			if(pButton != null)
			{
				pButton.OnClick = OnClearAllAchievementBtnClick;
			}
		}

		pTrans = UIBase.FindAllChilds(this.transform, "TestTostBtn");
		if(pTrans != null)
		{
			UITextureButton pButton = pTrans.gameObject.GetComponent<UITextureButton>();
			if(pButton != null)
			{
				pButton.OnClick = OnTestToastBtnClick;
			}
		}
		
		pTrans = UIBase.FindAllChilds(this.transform, "ToastWrap");
		if(pTrans != null)
		{
			// The toast is looked up again so the wrap's draw delegate can point at its GUIDraw.
			pPushAchieve = GameObject.Find("AchievementPushToast");
			UIWrap pWrap = pTrans.gameObject.GetComponent<UIWrap>();
			if(pPushAchieve != null && pWrap != null)
			{
				AchievementPushToast pToast = pPushAchieve.GetComponent<AchievementPushToast>();
				if(pToast != null)
				{
					pWrap.m_delDraw = pToast.GUIDraw;
				}
			}
		}
		
		// Lists are built last, after the player, toast and buttons are set up.
		ReflushPlayerAchievement();
		ReflushRemainingAchievement();
	}

	void Update()
	{
	}

	/// <summary>
	/// Replaces the active GUI skin only when one is assigned.
	/// </summary>
	void _ProcessGUISkin()
	{
		if(m_Skin)
		{
			GUI.skin = m_Skin;
		}
	}

	void OnGUI()
	{    
		_ProcessGUISkin();
		
		UIBase.ExplorUpdateUI(this.transform);
	}
}
