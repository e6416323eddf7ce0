/*
 * Builds the results screen shown after a fight. Start finds or creates a FightingRecord object,
 * writes its totals into named child labels, and turns its per-monster kill map into cloned NPC
 * info bars; then it destroys that record object. The score region and the NPC info region each
 * scroll through a UIDragPoint. Static drag-end and arrow-button handlers find this page through
 * the object named "TheMain" and call the public Reflush methods, which update each region's
 * up/down arrows and position indicator. Awake creates the CMainPlayer that Start loads and hands
 * to the player HUD, and OnGUI hands the child UI tree to UIBase.ExplorUpdateUI on every GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ScorePage : MonoBehaviour {

	public GUISkin m_Skin;
	public Texture FrontTexture;
	
	/// <summary>
	/// One entry per monster ID in the record's kill map, paired with its kill count. The list
	/// order follows the map's key enumeration, and it decides which NPCInfoBarN shows which
	/// monster.
	/// </summary>
	class MonsterClearInfo{
		public int m_iMonsterID;
		public int m_iClearAmount;
	}
	
	/// <summary>
	/// Created in Awake, loaded in Start, then passed to the player HUD.
	/// </summary>
	CMainPlayer m_PC;
	/// <summary>
	/// Assigned in Start before _ProcessPlayerPrefs, _GetClearInfoString and the gold popup read
	/// it; these methods dereference it without a null check, so they must run after that
	/// assignment.
	/// </summary>
	private FightingRecord pFightingRecord = null;
	
	private List<MonsterClearInfo> m_MonsterClearInfoList = new List<MonsterClearInfo>();
	
	private void _InitPC(){
	}
	
	// Use this for initialization
	void Awake ()
	{
		// Loops until CommonData.ReadyToUse is true; the content tables, score NPC tables and
		// scene loader used on this page all come from CommonData.
		while(!CommonData.ReadyToUse)
		{}
		
		MPlayerPrefab.CheckInit();
		
		// Each time this page awakes it creates a new "MainPlayer" GameObject holding the
		// CMainPlayer component.
		GameObject go = new GameObject("MainPlayer");

		m_PC = go.AddComponent<CMainPlayer>();
	}

	static void OnReturnSceneBtnClick(UITextureButton ui)
	{			
		CommonData.LoadScene("ShopPage");
	}
	
	/// <summary>
	/// The drag and click handlers are static, so they reach the page by finding the object named
	/// "TheMain" and its ScorePage component; if either is missing, they do nothing.
	/// </summary>
	static void OnNpcInfoDraging(UIDragPoint ui, UIDragPoint.DragInfo dragInfo){
		
	}
	
	static void OnNpcInfoDragEnd(UIDragPoint ui, UIDragPoint.DragInfo dragInfo){
		GameObject main = GameObject.Find("TheMain");
		
		if(main == null){
			return;
		}
		
		ScorePage page = main.GetComponent<ScorePage>();
		
		if(page == null){
			return;
		}
		
		// When a drag ends, the arrows are recomputed with a drag value of 0, and then the
		// indicator is moved to the drag point's current index.
		page.ReflushNPCInfoAlert(0.0f);
		page.ReflushNPCInfoBoundBar();
	}
	
	static void OnScoreDraging(UIDragPoint ui, UIDragPoint.DragInfo dragInfo){
		
	}
	
	static void OnScoreDragEnd(UIDragPoint ui, UIDragPoint.DragInfo dragInfo){
		GameObject main = GameObject.Find("TheMain");
		
		if(main == null){
			return;
		}
		
		ScorePage page = main.GetComponent<ScorePage>();
		
		if(page == null){
			return;
		}
		
		page.ReflushScoreAlert(0.0f);
		page.ReflushScoreBoundBar();
	}
	
	static void OnScoreAlertUpClick(UITextureButton ui){
		GameObject main = GameObject.Find("TheMain");
		
		if(main == null){
			return;
		}
		
		ScorePage page = main.GetComponent<ScorePage>();
		
		if(page == null){
			return;
		}
		
		Transform trans = UIBase.FindAllChilds(main.transform, "ScoreDragPoint");
		
		if(trans == null){
			return;
		}
		
		UIDragPoint dragPoint = trans.gameObject.GetComponent<UIDragPoint>();
		
		if(dragPoint == null){
			return;
		}
		
		// The up button passes m_iPreDragHPixel unchanged and the down button passes it negated,
		// so the two buttons drive ManualHDrag in opposite directions. Both then refresh the
		// arrows and the indicator exactly as a finished drag does.
		float per = dragPoint.m_iPreDragHPixel;
			
		dragPoint.ManualHDrag(10, per);
		page.ReflushScoreAlert(0.0f);
		page.ReflushScoreBoundBar();
	}
	
	static void OnScoreAlertDownClick(UITextureButton ui){
		GameObject main = GameObject.Find("TheMain");
		
		if(main == null){
			return;
		}
		
		ScorePage page = main.GetComponent<ScorePage>();
		
		if(page == null){
			return;
		}
		
		Transform trans = UIBase.FindAllChilds(main.transform, "ScoreDragPoint");
		
		if(trans == null){
			return;
		}
		
		UIDragPoint dragPoint = trans.gameObject.GetComponent<UIDragPoint>();
		
		if(dragPoint == null){
			return;
		}
		
		float per = dragPoint.m_iPreDragHPixel * -1.0f;
			
		dragPoint.ManualHDrag(10, per);
		page.ReflushScoreAlert(0.0f);
		page.ReflushScoreBoundBar();
	}
	
	static void OnNPCInfoAlertUpClick(UITextureButton ui){
		GameObject main = GameObject.Find("TheMain");
		
		if(main == null){
			return;
		}
		
		ScorePage page = main.GetComponent<ScorePage>();
		
		if(page == null){
			return;
		}
		
		Transform trans = UIBase.FindAllChilds(main.transform, "NPCInfoDragPoint");
		
		if(trans == null){
			return;
		}
		
		UIDragPoint dragPoint = trans.gameObject.GetComponent<UIDragPoint>();
		
		if(dragPoint == null){
			return;
		}
		
		float per = dragPoint.m_iPreDragHPixel;
			
		dragPoint.ManualHDrag(10, per);
		page.ReflushNPCInfoAlert(0.0f);
		page.ReflushNPCInfoBoundBar();
	}
	
	static void OnNPCInfoAlertDownClick(UITextureButton ui){
		GameObject main = GameObject.Find("TheMain");
		
		if(main == null){
			return;
		}
		
		ScorePage page = main.GetComponent<ScorePage>();
		
		if(page == null){
			return;
		}
		
		Transform trans = UIBase.FindAllChilds(main.transform, "NPCInfoDragPoint");
		
		if(trans == null){
			return;
		}
		
		UIDragPoint dragPoint = trans.gameObject.GetComponent<UIDragPoint>();
		
		if(dragPoint == null){
			return;
		}
		
		float per = dragPoint.m_iPreDragHPixel * -1.0f;
			
		dragPoint.ManualHDrag(10, per);
		page.ReflushNPCInfoAlert(0.0f);
		page.ReflushNPCInfoBoundBar();
	}
	
	/// <summary>
	/// Replaces the label's font with one loaded from Resources/Font, named "0_" plus the current
	/// font name. The old font name is kept as a suffix only when the result is "0_ENG" and the old
	/// name has at least two underscore-separated parts: a font named "0_ENG_24" reloads
	/// "Font/0_ENG_24", and every other case drops the suffix. If the load fails, the "as Font"
	/// cast leaves the font null.
	/// </summary>
	void _UseCurrentLanguage(UILabel label)
	{
		string curCountry = "0_" + MutiLanguage.GetCurFontName();
		
		string[] fontNames = label.m_CustomStyle.font.name.Split('_');
		if(fontNames.Length >=2 )
		{
			if(curCountry == "0_ENG")
				label.m_CustomStyle.font = Resources.Load("Font/" + curCountry + "_" + fontNames[fontNames.Length - 1]) as Font;
			else
				label.m_CustomStyle.font = Resources.Load("Font/" + curCountry) as Font;
		}
		else
			label.m_CustomStyle.font = Resources.Load("Font/" + curCountry) as Font;
	}
	
	/// <summary>
	/// Uses the TW content table when the current language code is "TW", and the default table
	/// otherwise.
	/// </summary>
	CUIContentTable _GetCurUIContentTable()
	{
		if(MutiLanguage.GetCurLanguage() == "TW") 	return CommonData.m_pUIContentTableTW;
		return CommonData.m_pUIContentTable;
	}	
	
	/// <summary>
	/// Builds the caption in the form "&lt;title&gt; &lt;onslaught&gt; &lt;wave title&gt;
	/// &lt;wave&gt;". In an arena fight the onslaught part is itself a text entry at key 4020 plus
	/// the onslaught value, so an onslaught of 3 reads key 4023. In other fights the raw number is
	/// printed after entry 4008.
	/// </summary>
	string _GetClearInfoString()
	{	// 动态对话每个UI id都是自然增加 所以可以这样处理	
		string ret = string.Empty;		
		int iSceneOnslaught = pFightingRecord.iScene_Onslaught;		

		int iSceneWave = pFightingRecord.iScene_Wave;
		int iSceneLevel = pFightingRecord.iScene_Level;
		// The wave shown is capped at 60, so a recorded wave of 75 displays as 60.
		if(iSceneWave > 60) iSceneWave = 60;

		if(pFightingRecord.bArena)
		{
			ret += _GetCurUIContentTable().m_mapEntry[4009].m_Text;
			ret += (" " + _GetCurUIContentTable().m_mapEntry[4020 + iSceneOnslaught].m_Text);
		}
		else
		{
			ret += _GetCurUIContentTable().m_mapEntry[4008].m_Text;
			ret += (" " + iSceneOnslaught);
		}
		ret += " " + _GetCurUIContentTable().m_mapEntry[4010].m_Text + " " + iSceneWave;
		
		return ret;
	}
		
	/// <summary>
	/// Copies figures from the fighting record into named child labels and re-languages each
	/// label's font. A child that isn't found is skipped, so a layout without some labels still
	/// works. The method ends by rebuilding m_MonsterClearInfoList, which the NPC bar methods read
	/// afterwards.
	/// </summary>
	void _ProcessPlayerPrefs()
	{
		Transform trans = null;
		int iValue = 0;
		int iValue2 = 0;
		
		FightingRecord rec = pFightingRecord;
		
		// Both textures are updated only when both are found. Each gets a per-language image, and
		// visibility flips so that exactly one shows: the level texture for a normal fight and the
		// arena texture for an arena fight.
		if( (trans = UIBase.FindAllChilds(this.transform, "ClearInfo_CityName")) != null )
		{
			UITexture levelTexture = UIBase.FindUITextureInAllChilds(trans, "ClearInfo_LevelTexture");
			UITexture arenaTexture = UIBase.FindUITextureInAllChilds(trans, "ClearInfo_ArenaTexture");
			
			if(levelTexture && arenaTexture)
			{
				levelTexture.m_Texture = Resources.Load("ScorePage/" + MutiLanguage.GetCurLanguage() + "/k12_p160") as Texture2D;
				arenaTexture.m_Texture = Resources.Load("ScorePage/" + MutiLanguage.GetCurLanguage() + "/k12_p5") as Texture2D;
				if(rec.bArena == false)
				{
					levelTexture.m_bVisible = true;
					arenaTexture.m_bVisible = false;
				}
				else
				{
					levelTexture.m_bVisible = false;
					arenaTexture.m_bVisible = true;
				}
			}
		}
		
		
		if( (trans = UIBase.FindAllChilds(this.transform, "ClearInfo_Wave")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetClearInfoString();
			_UseCurrentLanguage(label);
		}
		
		// The clear amount counts the waves reached in this fight, measured from the starting
		// wave: starting at wave 5 and reaching wave 12 shows 7.
		iValue = rec.iScene_Wave - rec.iScene_StartWave;
		if( (trans = UIBase.FindAllChilds(this.transform, "ClearInfo_ClearAmount")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString() + " " + _GetCurUIContentTable().m_mapEntry[4011].m_Text;
			_UseCurrentLanguage(label);
		}		
		
		// ScoreTitleN and ScoreValueN are filled in pairs. Titles 1 to 7 read table keys 4001 to
		// 4007, and the values come in order from silver, exp, perfect, kill count, max combo,
		// friend exp and friend points.
		iValue = rec.iSilver;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle1")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4001].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue1")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		iValue = rec.iExp;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle2")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4002].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue2")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		iValue = rec.iPerfect;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle3")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4003].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue3")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		iValue = rec.iKillMonsterCount;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle4")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4004].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue4")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		iValue = rec.iMaxComboValue;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle5")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4005].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue5")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		iValue = rec.iFriendExp;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle6")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4006].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue6")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		iValue = rec.iFriendPoint;
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreTitle7")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			
			label.m_strCaption = _GetCurUIContentTable().m_mapEntry[4007].m_Text;
			_UseCurrentLanguage(label);
		}
		if( (trans = UIBase.FindAllChilds(this.transform, "ScoreValue7")) != null )
		{
			UILabel label = trans.GetComponent<UILabel>();
			label.m_strCaption = iValue.ToString();
			_UseCurrentLanguage(label);
		}
		
		int iIndex = 0;		
		// The list is cleared before refilling, so a repeated call doesn't duplicate the entries.
		m_MonsterClearInfoList.Clear();		
		foreach(int iMonsterID in rec.mapKillMonster.Keys)
		{
			MonsterClearInfo info = new MonsterClearInfo();
			info.m_iMonsterID = iMonsterID;
			info.m_iClearAmount = rec.mapKillMonster[iMonsterID];
			m_MonsterClearInfoList.Add(info);
			iIndex++;
		}		
	}
	
	/// <summary>
	/// Clones TemplateNPCInfoBar "amount" times and names the clones NPCInfoBar0 to
	/// NPCInfoBar(amount-1); _SetUpNPCInfoBar looks bars up by these names. Each clone is stacked
	/// at y = height * i, so with a bar height of 40 the third bar (i = 2) sits at y 80. All
	/// lookups use a scene-wide GameObject.Find, and if the template is missing the drag point is
	/// left unconfigured.
	/// </summary>
	void _ReflushNPCInfoBarList(int amount)
	{
		GameObject npcInfoBarList = GameObject.Find("NPCInfoBarList");
		
		if(npcInfoBarList == null)
		{
			return;
		}
		
		UIBase npcInfoBarListUI = npcInfoBarList.GetComponent<UIBase>();
		
		if(npcInfoBarListUI == null)
		{
			return;
		}
		
		GameObject npcInfoDragPoint = GameObject.Find("NPCInfoDragPoint");
		
		if(npcInfoDragPoint == null)
		{
			return;
		}
		
		UIDragPoint npcInfoDragPointUI = npcInfoDragPoint.GetComponent<UIDragPoint>();
		
		if(npcInfoDragPointUI == null)
		{
			return;
		}
		
		GameObject npcInfoBarTemplate = GameObject.Find("TemplateNPCInfoBar");
		
		if(npcInfoBarTemplate != null)
		{
			int iTotal = amount;
			
			for(int i = 0; i < iTotal; i++)
			{
				Transform trans = (GameObject.Instantiate(npcInfoBarTemplate.transform)) as Transform;
				trans.gameObject.name = "NPCInfoBar" + i;
				
				UIBase ui = trans.gameObject.GetComponent<UIBase>();
				
				if(ui != null)
				{
					trans.parent = npcInfoBarList.transform;
					
					ui.m_Rect.x = 0.0f;
					ui.m_Rect.y = ui.m_Rect.height * i;
				}
			}
			
			// With no bars the maximum move index becomes 0 and auto drag is turned off. That
			// makes ReflushNPCInfoAlert hide both arrows and ReflushNPCInfoBoundBar hide every
			// segment. With N bars the maximum index is N-1.
			if(iTotal < 1)
			{	
				npcInfoDragPointUI.m_bAutoHDragProcess = false;
				npcInfoDragPointUI.m_iDragHMaxMoveIndex = 0;
			}
			else
			{		
				npcInfoDragPointUI.m_bAutoHDragProcess = true;
				npcInfoDragPointUI.m_iDragHMaxMoveIndex = iTotal-1;
			}
		}
	}
	
	
	/// <summary>
	/// Shows the up arrow unless the drag point is at index 0, and the down arrow unless it is at
	/// the maximum index. Both arrows are hidden if the drag point is invisible or has fewer than
	/// two positions. For example, with a maximum of 3 and a current index of 3, up shows and down
	/// hides. If any lookup fails, the method returns without changing any visibility.
	/// </summary>
	public void ReflushScoreAlert(float dragValue){
		Transform scoreAlert = UIBase.FindAllChilds(this.transform, "ScoreAlert");
			
		if(scoreAlert == null){
			return;
		}
		
		Transform alertUpTrans = UIBase.FindAllChilds(scoreAlert, "AlertIconUp");
		if(alertUpTrans == null){
			return;
		}
		
		UIBase alertUp = alertUpTrans.gameObject.GetComponent<UIBase>();
		if(alertUp == null){
			return;
		}
		
		Transform alertDownTrans = UIBase.FindAllChilds(scoreAlert, "AlertIconDown");
		if(alertDownTrans == null){
			return;
		}
		
		UIBase alertDown = alertDownTrans.gameObject.GetComponent<UIBase>();
		if(alertDown == null){
			return;
		}
		
		Transform scoreDragPointTrans = UIBase.FindAllChilds(this.transform, "ScoreDragPoint");
		if(scoreDragPointTrans == null){
			return;
		}
		
		UIDragPoint scoreDragPoint = scoreDragPointTrans.gameObject.GetComponent<UIDragPoint>();
		if(scoreDragPoint == null){
			return;
		}
		
		
		if(scoreDragPoint.m_bVisible == false
		|| scoreDragPoint.m_iDragHMaxMoveIndex < 1){
			alertUp.m_bVisible = false;
			alertDown.m_bVisible = false;
		}
		else{
			
			int curmoveh = 0;
			
			scoreDragPoint.CalDragEndHValue(dragValue, ref curmoveh);
			
			if(curmoveh == 0){
				alertUp.m_bVisible = false;
			}
			else{
				alertUp.m_bVisible = true;
			}
			
			if(curmoveh == scoreDragPoint.m_iDragHMaxMoveIndex){
				alertDown.m_bVisible = false;
			}
			else{
				alertDown.m_bVisible = true;
			}
		}
	}
	
	/// <summary>
	/// Uses the same rules as ReflushScoreAlert for the NPC region. The arrow names
	/// AlertIconUp/AlertIconDown are shared between the two alert groups, so each search is scoped
	/// to its own alert transform.
	/// </summary>
	public void ReflushNPCInfoAlert(float dragValue){
		Transform scoreAlert = UIBase.FindAllChilds(this.transform, "NPCInfoAlert");
			
		if(scoreAlert == null){
			return;
		}
		
		Transform alertUpTrans = UIBase.FindAllChilds(scoreAlert, "AlertIconUp");
		if(alertUpTrans == null){
			return;
		}
		
		UIBase alertUp = alertUpTrans.gameObject.GetComponent<UIBase>();
		if(alertUp == null){
			return;
		}
		
		Transform alertDownTrans = UIBase.FindAllChilds(scoreAlert, "AlertIconDown");
		if(alertDownTrans == null){
			return;
		}
		
		UIBase alertDown = alertDownTrans.gameObject.GetComponent<UIBase>();
		if(alertDown == null){
			return;
		}
		
		Transform npcInfoDragPointTrans = UIBase.FindAllChilds(this.transform, "NPCInfoDragPoint");
		if(npcInfoDragPointTrans == null){
			return;
		}
		
		UIDragPoint npcInfoDragPoint = npcInfoDragPointTrans.gameObject.GetComponent<UIDragPoint>();
		if(npcInfoDragPoint == null){
			return;
		}
		
		if(npcInfoDragPoint.m_bVisible == false
		|| npcInfoDragPoint.m_iDragHMaxMoveIndex < 1){
			alertUp.m_bVisible = false;
			alertDown.m_bVisible = false;
		}
		else{
			
			int curmoveh = 0;
			
			npcInfoDragPoint.CalDragEndHValue(dragValue, ref curmoveh);
			
			if(curmoveh == 0){
				alertUp.m_bVisible = false;
			}
			else{
				alertUp.m_bVisible = true;
			}
			
			if(curmoveh == npcInfoDragPoint.m_iDragHMaxMoveIndex){
				alertDown.m_bVisible = false;
			}
			else{
				alertDown.m_bVisible = true;
			}
		}
	}
	
	
	/// <summary>
	/// Fills bar number npcInfoIndex with an icon, a name and a kill count, and stops at the first
	/// child it can't find. Fonts are swapped before the icon texture is loaded, so if the texture
	/// fails to load the labels keep their previous captions but use the new fonts.
	/// </summary>
	void _SetUpNPCInfoBar(int npcInfoIndex, string npcTextureName, string strNPCName, int killAmount){
		Transform npcInfoDragPointTrans = UIBase.FindAllChilds(
			this.transform, 
			"NPCInfoDragPoint"
			);
		
		if(npcInfoDragPointTrans == null){
			return;
		}
		
		Transform npcInfoDragHBarWrapTrans = UIBase.FindAllChilds(
			npcInfoDragPointTrans, 
			"NPCInfoBar" + npcInfoIndex
			);
		
		if(npcInfoDragHBarWrapTrans == null){
			return;
		}
		
		UITexture NPCIcon = UIBase.FindUITextureInAllChilds(npcInfoDragHBarWrapTrans, "NPCIcon");
		
		if(NPCIcon == null){
			return;
		}
		
		UILabel NPCName = UIBase.FindUILabelInAllChilds(npcInfoDragHBarWrapTrans, "NPCName");
		
		if(NPCName == null){
			return;
		}
		
		UILabel killAmountLabel = UIBase.FindUILabelInAllChilds(npcInfoDragHBarWrapTrans, "KillAmount");
		
		if(killAmountLabel == null){
			return;
		}
		
		_UseCurrentLanguage(NPCName);
		_UseCurrentLanguage(killAmountLabel);
		
		Texture2D npcTexture = Resources.Load("ScoreNPC/" + npcTextureName) as Texture2D;
		
		if(npcTexture == null){
			Debug.Log("Load error:" + npcTextureName);
			return;
		}
		
		NPCIcon.m_Texture = npcTexture;
		
		NPCName.m_strCaption = strNPCName;
		// The "Kills:" prefix is fixed text and doesn't come from the content table.
		killAmountLabel.m_strCaption = "Kills:" + killAmount;
	}
	
	/// <summary>
	/// Uses the TW score NPC table when the current language code is "TW", and the default table
	/// otherwise.
	/// </summary>
	ScoreNPCTable _GetCurScoreNPCTable()
	{
		if(MutiLanguage.GetCurLanguage() == "TW") 	return CommonData.m_pScoreNPCTableTW;
		return CommonData.m_pScoreNPCTable;
	}
	
	/// <summary>
	/// Entry i fills bar i, so this must run after _ReflushNPCInfoBarList has created at least
	/// Count bars. A monster ID missing from the table passes an empty texture name and an empty
	/// name.
	/// </summary>
	void _MonsterClearInfoListToUI(){
		for(int i = 0; i < m_MonsterClearInfoList.Count; i++)
		{
			string texturename = String.Empty;
			string name = String.Empty;
			
			if(_GetCurScoreNPCTable().m_mapEntry.ContainsKey(m_MonsterClearInfoList[i].m_iMonsterID))
			{
				texturename = _GetCurScoreNPCTable().m_mapEntry[m_MonsterClearInfoList[i].m_iMonsterID].m_strNPCIconName;
				name = _GetCurScoreNPCTable().m_mapEntry[m_MonsterClearInfoList[i].m_iMonsterID].m_strNPCName;
			}
			
			
			
			_SetUpNPCInfoBar(i,
				texturename,
				name,
				m_MonsterClearInfoList[i].m_iClearAmount);
		}
	}
	
	/// <summary>
	/// Moves the light texture down by one of its own heights per move index: with a height of 20
	/// and an index of 2, y becomes 40.
	/// </summary>
	public void ReflushScoreBoundBar(){
		Transform dragPointTrans = UIBase.FindAllChilds(this.transform, "ScoreDragPoint");
		if(dragPointTrans == null){
			return;
		}
		
		Transform scoreBoundBar = UIBase.FindAllChilds(this.transform, "ScoreBoundBar");
		
		if(scoreBoundBar == null){
			return;
		}
		
		UIDragPoint dragPoint = dragPointTrans.gameObject.GetComponent<UIDragPoint>();
		if(dragPoint == null){
			return;
		}
		
		UITexture lightTexture = UIBase.FindUITextureInAllChilds(
			scoreBoundBar,
			"ScoreBoundBarLightTexture");
		
		if(lightTexture == null){
			return;
		}
		
		lightTexture.m_Rect.y = lightTexture.m_Rect.height * dragPoint.CurMoveHIndex;
	}
	
	public void ReflushNPCInfoBoundBar(){
		Transform dragPointTrans = UIBase.FindAllChilds(this.transform, "NPCInfoDragPoint");
		if(dragPointTrans == null){
			return;
		}
		
		Transform npcInfoBoundBar = UIBase.FindAllChilds(this.transform, "NPCInfoBoundBar");
		
		if(npcInfoBoundBar == null){
			return;
		}
		
		UIDragPoint dragPoint = dragPointTrans.gameObject.GetComponent<UIDragPoint>();
		if(dragPoint == null){
			return;
		}
		
		// The indicator has at most 10 segments, NPCInfoBoundBarTexture0 to 9. The segment count
		// equals the number of positions capped at 10, and a single position counts as 0 so that a
		// list that can't scroll shows no indicator.
		int barAmount = dragPoint.m_iDragHMaxMoveIndex + 1;
		
		if(barAmount > 10){
			barAmount = 10;
		}
		
		if(barAmount == 1){
			barAmount = 0;
		}
		
		// The first barAmount segments are shown and the rest up to 10 are hidden, so shrinking
		// the list hides segments left visible by an earlier call.
		for(int i = 0; i < barAmount; i++){
			UITexture barTexture = UIBase.FindUITextureInAllChilds(
				npcInfoBoundBar,
				"NPCInfoBoundBarTexture" + i);
			if(barTexture != null){
				barTexture.m_bVisible = true;
			}
		}
		
		for(int i = barAmount; i < 10; i++){
			UITexture barTexture = UIBase.FindUITextureInAllChilds(
				npcInfoBoundBar,
				"NPCInfoBoundBarTexture" + i);
			if(barTexture != null){
				barTexture.m_bVisible = false;
			}
		}
		
		UITexture lightTexture = UIBase.FindUITextureInAllChilds(
			npcInfoBoundBar,
			"NPCInfoBoundBarLightTexture");
		
		if(lightTexture == null){
			return;
		}
		
		if(barAmount == 0){
			lightTexture.m_bVisible = false;
		}
		else{
			int index = 0;
			// With fewer than 10 maximum steps, each position has its own segment. Otherwise the
			// positions are scaled into 10 segments: with a maximum of 24 (25 positions), barper
			// is 0.4, so index 13 maps to 5 and index 24 maps to 9, which stays within 0 to 9.
			if(dragPoint.m_iDragHMaxMoveIndex < 10){
				index = dragPoint.CurMoveHIndex;
			}
			else{
				float barper = (float)10 / (float)(dragPoint.m_iDragHMaxMoveIndex + 1);
				index = (int)((float)dragPoint.CurMoveHIndex * barper);
			}
			
			lightTexture.m_Rect.y = lightTexture.m_Rect.height * index;
			lightTexture.m_bVisible = true;
		}
	}
	
	// Use this for initialization
	void Start ()
	{		
		// Uses the FightingRecord object already in the scene if there is one; otherwise it
		// instantiates the Resources prefab and names the instance "FightingRecord".
		GameObject fightingRecord = GameObject.Find("FightingRecord");
		
		if(!fightingRecord)
		{
			GameObject fightingRecordPrefab = Resources.Load("ScenePageData/FightingHUD/FightingRecord") as GameObject;
		
			if(fightingRecordPrefab != null)
			{
				fightingRecord = Instantiate(fightingRecordPrefab) as GameObject;
				fightingRecord.name = "FightingRecord";
			}
		}
		
		pFightingRecord = fightingRecord.GetComponent<FightingRecord>();
		
		// 注册事件
		
		
		Transform trans = null;
		UIDragPoint dragPoint = null;
		UITextureButton textureButton = null;
		
		// npcInfo
		// OnDraging OnDragEnd
		trans = UIBase.FindAllChilds(this.transform, "NPCInfoDragPoint");
		if(trans != null){
			dragPoint = trans.GetComponent<UIDragPoint>();
			if(dragPoint != null){
				dragPoint.OnDraging = OnNpcInfoDraging;
				dragPoint.OnDragEnd = OnNpcInfoDragEnd;
			}
		}
		
		// score
		// OnDraging OnDragEnd
		trans = UIBase.FindAllChilds(this.transform, "ScoreDragPoint");
		if(trans != null){
			dragPoint = trans.GetComponent<UIDragPoint>();
			if(dragPoint != null){
				dragPoint.OnDraging = OnScoreDraging;
				dragPoint.OnDragEnd = OnScoreDragEnd;
			}
		}
		
		// return scene
		// OnClick
		trans = UIBase.FindAllChilds(this.transform, "ReturnSceneBtn");
		if(trans != null){
			textureButton = trans.GetComponent<UITextureButton>();
				textureButton.OnClick = OnReturnSceneBtnClick;
		}
		
		// The player data is loaded before the HUD receives the player through SetPlayer.
		m_PC.LoadData();
		
		// 绑定MPlayerHUD
		trans = UIBase.FindAllChilds(this.transform, "PlayerHUDWrap");
		GameObject PlayerHUDObj = GameObject.Find("PlayerHUD");
		
		if(trans != null && PlayerHUDObj != null){
			MPlayerHUD pHUD = PlayerHUDObj.GetComponent<MPlayerHUD>();
			pHUD.SetPlayer(m_PC);
			// A come-back fight sends the HUD's back action to "MainPage"; otherwise BackScene
			// keeps the HUD's own value.
			if(pFightingRecord.bComeBack) 
				pHUD.BackScene = "MainPage";
			
			UIWrap pPlayerHUDWrap = trans.gameObject.GetComponent<UIWrap>();
			if(pPlayerHUDWrap != null && pHUD != null){
				// The HUD is drawn through the wrap's delegate, so it is drawn as part of this
				// page's UI tree.
				pPlayerHUDWrap.m_delDraw = new UIWrap.UIWrapFunction(pHUD.GUIDraw);
			}
		}
		
		// score alert
		// 绑定事件
		// OnClick 
		trans = UIBase.FindAllChilds(this.transform, "ScoreAlert");
		if(trans != null){
			Transform transBtn = null;
			UITextureButton btn = null;
			
			transBtn = UIBase.FindAllChilds(trans, "AlertIconUp");
			if(transBtn != null){
				btn = transBtn.GetComponent<UITextureButton>();
				if(btn != null){
					btn.OnClick = OnScoreAlertUpClick;
				}
			}
			
			transBtn = UIBase.FindAllChilds(trans, "AlertIconDown");
			if(transBtn != null){
				btn = transBtn.GetComponent<UITextureButton>();
				if(btn != null){
					btn.OnClick = OnScoreAlertDownClick;
				}
			}
		}
		
		// npc info alert
		trans = UIBase.FindAllChilds(this.transform, "NPCInfoAlert");
		if(trans != null){
			Transform transBtn = null;
			UITextureButton btn = null;
			
			transBtn = UIBase.FindAllChilds(trans, "AlertIconUp");
			if(transBtn != null){
				btn = transBtn.GetComponent<UITextureButton>();
				if(btn != null){
					btn.OnClick = OnNPCInfoAlertUpClick;
				}
			}
			
			transBtn = UIBase.FindAllChilds(trans, "AlertIconDown");
			if(transBtn != null){
				btn = transBtn.GetComponent<UITextureButton>();
				if(btn != null){
					btn.OnClick = OnNPCInfoAlertDownClick;
				}
			}
		}
		
		// The order matters. _ProcessPlayerPrefs fills the monster list, then bar cloning sets the
		// NPC drag point's maximum index from the list's count, then the arrows and indicators
		// read that index, and only then are the bars looked up by name and filled. In any other
		// order the arrows would use a stale index, or the bars would be filled before they exist.
		_ProcessPlayerPrefs();
		_ReflushNPCInfoBarList(m_MonsterClearInfoList.Count);
		
		ReflushScoreAlert(0.0f);
		ReflushScoreBoundBar();
		
		ReflushNPCInfoAlert(0.0f);
		ReflushNPCInfoBoundBar();
		
		_MonsterClearInfoListToUI();
		
		CUIPrompt.Popup(8);
		
		// 显示掉落金币
		string strGold = _GetCurUIContentTable().m_mapEntry[3002].m_Text;								
		// Replaces the first "%d" in text 3002 with the gold earned: "A %d B" with 150 gold
		// becomes "A 150 B". The popup is skipped when the text has no placeholder or the gold
		// earned is zero.
		int iAmountIndex = strGold.IndexOf("%d");		
		int iGetGold = pFightingRecord.iGold;
		if(iAmountIndex >= 0 && iGetGold != 0)
		{
			string strFinal = string.Empty;
			if(iAmountIndex == 0)
			{
				strFinal = iGetGold + strGold.Substring(iAmountIndex+2);
			}
			else
			{
				strFinal = strGold.Substring(0, iAmountIndex) + iGetGold + strGold.Substring(iAmountIndex+2);
			}	
			
			CUIPrompt.Popup(strFinal);
		}
		
		// The record object is destroyed only after every read from it on this page.
		if(fightingRecord)
		{
			Destroy(fightingRecord);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	/// <summary>
	/// Sets GUI.skin only when a skin is assigned; otherwise the current GUI skin stays.
	/// </summary>
	void _ProcessGUISkin()
	{ 
		if(m_Skin)
		{ 
			GUI.skin = m_Skin;
		} 
	}
	
	/// <summary>
	/// OnGUI can run several times per frame, once per GUI event; the skin is set again each time,
	/// before the UI tree is updated and drawn.
	/// </summary>
	void OnGUI(){
		_ProcessGUISkin();
		
		UIBase.ExplorUpdateUI(this.transform);
	}
}
