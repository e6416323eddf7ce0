/*
 * Runs a quest screen. Start loads the player, connects the drag and button callbacks, and builds
 * a static list of up to six quests from saved quest IDs and the data tables. It then clones
 * template rows into a scrolling list, fills their labels and shows the first quest's details. The
 * static m_QuestInfoList is rebuilt by _CreateQuestInfoList and read by _ReflushQuestFromList and
 * SetUpQuestInfo. The static callbacks reach the component through the object named "TheMain".
 * Awake waits for CommonData.ReadyToUse before anything reads the tables, and OnGUI applies the
 * skin and updates the UI tree on every GUI event.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


/// <summary>
/// The static click and drag handlers look this component up on the GameObject named "TheMain", and
/// they do nothing if it is attached anywhere else.
/// </summary>
public class QuestPage : MonoBehaviour 
{	
	/// <summary>
	/// Copied into GUI.skin at the start of every OnGUI call, but only when it is assigned.
	/// </summary>
	public GUISkin    m_Skin;
    /// <summary>
    /// Created in Awake and loaded in Start. The HUD and _ReflushRewardInfo read it, so it must
    /// exist before Start runs.
    /// </summary>
    private  CMainPlayer m_PC;
    /// <summary>
    /// One quest row. The item ID fields hold either a reward code of 1 to 3 or an item table ID,
    /// and _GetRewardTextute turns either into an icon.
    /// </summary>
    public class QuestInfo
    {
        public string m_strName;
        public string m_strContent;
        public int m_iItemID1;
        public int m_iRewardValue1;
        public int m_iItemID2;
        public int m_iRewardValue2;
        /// <summary>
        /// Drives the row display: 100 or more shows the completed texture, and lower values show
        /// as text such as "40%".
        /// </summary>
        public int m_iCompletedPersent;
    }
    /// <summary>
    /// Shared by every instance and replaced by a new list on each _CreateQuestInfoList call, so a
    /// reference kept from before a rebuild no longer sees later changes.
    /// </summary>
    private static List<QuestInfo> m_QuestInfoList = new List<QuestInfo>();
    /// <summary>
    /// Every read rebuilds the static list from saved data and replaces it. It returns null while
    /// CommonData is not ready.
    /// </summary>
    public static List<QuestInfo> lstQuestInfo
    {
        get { return _CreateQuestInfoList(); }
    }

    /// <summary>
    /// The row index comes from the last "_" segment of the button name, which _ReflushQuestList
    /// appends. For example "Bound_2" selects quest 2. The segment must parse as an int, or
    /// int.Parse throws.
    /// </summary>
    private static void OnQuestListButtonClick(UITextureButton ui)
    {
        string[] button_name = ui.name.Split('_');
        // A name with no underscore carries no index, so the click is ignored.
        if (button_name.Length <  2)
            return;

        GameObject goMain = GameObject.Find("TheMain");
        if (goMain == null)
            return;

        QuestPage a_QuestPage = goMain.GetComponent<QuestPage>();
        if (a_QuestPage == null)
            return;

        a_QuestPage.SetUpQuestInfo(int.Parse(button_name[button_name.Length - 1]));
    }

    /// <summary>
    /// Once a drag settles, the arrows and the position indicator are redrawn from the drag point's
    /// current index. The value 0 is passed as the drag value, as in every other caller.
    /// </summary>
    private static void OnQuestListDragEnd(UIDragPoint ui, UIDragPoint.DragInfo	dragInfo) 
    {
        GameObject goMain = GameObject.Find("TheMain");
        if (goMain == null)
            return;

        QuestPage a_QuestPage = goMain.GetComponent<QuestPage>();
        if (a_QuestPage == null)
            return;

        a_QuestPage.ReflushQuestListAlert(0);
        a_QuestPage.ReflushQuestListBoundBar();
    }

    /// <summary>
    /// Scrolls the list by one preset pixel step and then refreshes the arrows and the indicator,
    /// the same way a finished drag does.
    /// </summary>
    private static void OnQuestListAlertUpClick(UITextureButton ui)
    {
        GameObject goMain = GameObject.Find("TheMain");
        if (goMain == null)
            return;

        QuestPage a_QuestPage = goMain.GetComponent<QuestPage>();
        if (a_QuestPage == null)
            return;

        Transform goDragPoint = UIBase.FindAllChilds(goMain.transform, "QuestListDragPoint");
        if (goDragPoint == null)
            return;

        UIDragPoint uiDragPoint = goDragPoint.gameObject.GetComponent<UIDragPoint>();
        if (uiDragPoint == null)
            return;

        // A positive m_iPreDragHPixel moves one way. The down button passes the same value
        // negated, with the same first argument of 10.
        float fValue = uiDragPoint.m_iPreDragHPixel; 
        uiDragPoint.ManualHDrag (10, fValue);

        a_QuestPage.ReflushQuestListAlert(0);
        a_QuestPage.ReflushQuestListBoundBar();
    }

    private static void OnQuestListAlertDownClick(UITextureButton ui)
    {
        GameObject goMain = GameObject.Find("TheMain");
        if (goMain == null)
            return;

        QuestPage a_QuestPage = goMain.GetComponent<QuestPage>();
        if (a_QuestPage == null)
            return;

        Transform goDragPoint = UIBase.FindAllChilds(goMain.transform, "QuestListDragPoint");
        if (goDragPoint == null)
            return;

        UIDragPoint uiDragPoint = goDragPoint.gameObject.GetComponent<UIDragPoint>();
        if (uiDragPoint == null)
            return;

        // This is the up handler's value with its sign flipped, so the two buttons step in
        // opposite directions by the same amount.
        float fValue = uiDragPoint.m_iPreDragHPixel * -1; 
        uiDragPoint.ManualHDrag (10, fValue);

        a_QuestPage.ReflushQuestListAlert(0);
        a_QuestPage.ReflushQuestListBoundBar();
    }

    /// <summary>
    /// Removes the row clones under the drag point but keeps the "AFirstDraw" child itself. Only
    /// that child's own children (the chain clones) are removed from it.
    /// </summary>
    private void _ClearQuestList()
    {
        GameObject goListPoint = GameObject.Find("QuestListDragPoint");
        if (goListPoint == null)
            return;

        // The loop walks backwards because each detached child shifts the indices of the children
        // after it.
        for (int i = goListPoint.transform.childCount - 1; i >= 0; --i)
        {
            Transform tfChild = goListPoint.transform.GetChild(i);
            if(tfChild == null)
                continue;

            if(tfChild.gameObject.name != "AFirstDraw")
            {
                // Unity destroys the object only at the end of the frame. Detaching it first takes
                // it out of the hierarchy at once, so the new rows built right after this do not
                // sit beside it or get found by name.
                tfChild.parent = null;
                UnityEngine.Object.DestroyObject(tfChild.gameObject);
            }
            else
            {
                // Detaching is what shrinks childCount here. Without it, GetChild(0) would return
                // the same child on every pass and the loop would never end.
                while(tfChild.childCount != 0)
                {
                    Transform tfChildChild = tfChild.GetChild(0);
                    tfChildChild.parent = null;
                    UnityEngine.Object.DestroyObject(tfChildChild.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the scroll list with "amount" rows. Each row is a clone of the bar template placed
    /// under the drag point, plus a clone of the chain template placed under "AFirstDraw". Row i
    /// sits at height*i, and the drag range is set so that three rows stay in view.
    /// </summary>
    private void _ReflushQuestList(int amount)
    {
        _ClearQuestList();

        GameObject goListPoint = GameObject.Find("QuestListDragPoint");
        if (goListPoint == null)
            return;

        UIDragPoint uiDragPoint = goListPoint.GetComponent<UIDragPoint>();
        if (uiDragPoint == null)
            return;

        UIBase uiFirstDraw = UIBase.FindUIBaseInAllChilds(uiDragPoint.transform, "AFirstDraw");
        if (uiFirstDraw == null)
            return;

        GameObject goTemplateListBar = GameObject.Find("TemplateQuestListBar");
        GameObject goTemplateQuestListChain = GameObject.Find("TemplateQuestListChain");
        if (goTemplateListBar != null && goTemplateQuestListChain != null)
        {
            Transform tfNameLabel = UIBase.FindAllChilds(goTemplateListBar.transform, "NameLabel");
            Transform tfCompletedPersentLabel = UIBase.FindAllChilds(goTemplateListBar.transform, "CompletedPersentLabel");
            if (tfNameLabel != null && tfCompletedPersentLabel != null)
            {
                UILabel uiNameLabel = tfNameLabel.gameObject.GetComponent<UILabel>();
                UILabel uiCompletedPersentLabel = tfCompletedPersentLabel.gameObject.GetComponent<UILabel>();
                if (uiNameLabel != null && uiCompletedPersentLabel != null)
                {
                    // The fonts are set on the template before cloning, so every clone copies the
                    // current language's font.
                    _UseCurrentLanguage(uiNameLabel);
                    _UseCurrentLanguage(uiCompletedPersentLabel);
                }
            }

            for(int i = 0; i < amount; ++i)
            {
                Transform tfNewQuestBar = (Transform)GameObject.Instantiate(goTemplateListBar.transform);
                // _SetUpQuestListBar finds the row by this exact name, so the two must stay in
                // step.
                tfNewQuestBar.gameObject.name = "QuestListBar" + i;
                UIBase uiTemplateQuestBar = tfNewQuestBar.gameObject.GetComponent<UIBase>();
                if(uiTemplateQuestBar != null)
                {
                    tfNewQuestBar.parent = goListPoint.gameObject.transform;
                    uiTemplateQuestBar.m_Rect.x = 0;
                    // Rows stack by their own height. With a height of 40, row 0 is at y 0 and row
                    // 3 is at y 120.
                    uiTemplateQuestBar.m_Rect.y = uiTemplateQuestBar.m_Rect.height * i;

                    Transform tfBound = UIBase.FindAllChilds(uiTemplateQuestBar.transform, "Bound");
                    if(tfBound != null)
                    {
                        UITextureButton uiBound = tfBound.gameObject.GetComponent<UITextureButton>();
                        // The "_i" suffix is what OnQuestListButtonClick parses back into the
                        // quest index.
                        uiBound.name += "_" + i;
                        if (uiBound != null)
                        {
                            uiBound.OnClick = OnQuestListButtonClick;
                        }
                    }
                }

                Transform tfNewQuestChain = (Transform)GameObject.Instantiate(goTemplateQuestListChain.transform);
                tfNewQuestChain.gameObject.name = "QuestListChain" + i;
                UIBase uiTemplateQuestListChain = tfNewQuestChain.gameObject.GetComponent<UIBase>();
                if(uiTemplateQuestListChain != null)
                {
                    tfNewQuestChain.parent = uiFirstDraw.gameObject.transform;
                    // The chain uses the bar's height, which keeps it level with the bar of the
                    // same index.
                    uiTemplateQuestListChain.m_Rect.y = uiTemplateQuestBar.m_Rect.height * i;
                }
            }

            // Under three rows nothing scrolls. At amount 3 auto-drag stays on with a maximum
            // index of 0, and at amount 6 the maximum index is 3, giving windows that start at
            // rows 0, 1, 2 and 3.
            if(amount < 3)
                uiDragPoint.m_bAutoHDragProcess = false;
            else
            {
                uiDragPoint.m_bAutoHDragProcess = true;
                uiDragPoint.m_iDragHMaxMoveIndex = amount - 3; // Show 3 at least. Show 123 > 1234 > 2345
                uiDragPoint.CurMoveHIndex = 0;
            }
        }
    }

    /// <summary>
    /// Shows the up arrow unless the list is at index 0 and the down arrow unless it is at the
    /// maximum index. Both arrows hide when the list is hidden or there is nowhere to scroll
    /// (maximum index below 1).
    /// </summary>
    public void ReflushQuestListAlert(float dragValue)
    {
        Transform tfAllQuestListAlertTexture = UIBase.FindAllChilds(this.transform, "QuestListAlert");
        if(tfAllQuestListAlertTexture == null)
            return;

        Transform tfListAlertUpTexture = UIBase.FindAllChilds(tfAllQuestListAlertTexture, "AlertIconUp");
        if (tfListAlertUpTexture == null)
            return;

        UIBase uiListAlertUpTexture = tfListAlertUpTexture.gameObject.GetComponent<UIBase>();
        if (uiListAlertUpTexture == null)
            return;

        Transform tfListAlertDownTexture = UIBase.FindAllChilds(tfAllQuestListAlertTexture, "AlertIconDown");
        if (tfListAlertDownTexture == null)
            return;

        UIBase uiListAlertDownTexture = tfListAlertDownTexture.gameObject.GetComponent<UIBase>();
        if (uiListAlertDownTexture == null)
            return;

        Transform tfQuestDragPoint = UIBase.FindAllChilds(this.transform, "QuestListDragPoint");
        if (tfQuestDragPoint == null)
            return;

        UIDragPoint uiQuestDragPoint = tfQuestDragPoint.gameObject.GetComponent<UIDragPoint>();
        if (uiQuestDragPoint == null)
            return;

        if (uiQuestDragPoint.m_bVisible == false || uiQuestDragPoint.m_iDragHMaxMoveIndex < 1)
        {
            uiListAlertUpTexture.m_bVisible = false;
            uiListAlertDownTexture.m_bVisible = false;
            return;
        }

        int iCurMoveHIndex = 0;
        // CalDragEndHValue fills the index through the ref argument from dragValue. Every caller
        // in this class passes 0.
        uiQuestDragPoint.CalDragEndHValue(dragValue, ref iCurMoveHIndex);

        if (iCurMoveHIndex == 0)
            uiListAlertUpTexture.m_bVisible = false;
        else
            uiListAlertUpTexture.m_bVisible = true;

        if (iCurMoveHIndex == uiQuestDragPoint.m_iDragHMaxMoveIndex)
            uiListAlertDownTexture.m_bVisible = false;
        else
            uiListAlertDownTexture.m_bVisible = true;
    }

    /// <summary>
    /// Draws a scroll indicator with up to ten slot textures named QuestListBoundBarTexture0 to
    /// QuestListBoundBarTexture9, plus one light texture that marks the current position.
    /// </summary>
    public void ReflushQuestListBoundBar()
    {
        Transform tfQuestDragPoint = UIBase.FindAllChilds(this.transform, "QuestListDragPoint");
        if (tfQuestDragPoint == null)
            return;

        Transform tfListBoundBar = UIBase.FindAllChilds(this.transform, "QuestListBoundBar");
        if (tfListBoundBar == null)
            return;

        UIDragPoint uiQuestDragPoint = tfQuestDragPoint.gameObject.GetComponent<UIDragPoint>();
        if (uiQuestDragPoint == null)
            return;

        // The slot count is the number of scroll positions, capped at 10. A maximum index of 3
        // gives 4 slots, and a maximum index of 15 gives 10.
        int iDrawAmount = uiQuestDragPoint.m_iDragHMaxMoveIndex + 1;
        if (iDrawAmount > 10)
            iDrawAmount = 10;
        // A single position has nothing to scroll, so no slots show and the light is hidden
        // further down.
        if(iDrawAmount == 1)
            iDrawAmount = 0;

        for (int i = 0; i < iDrawAmount; ++i)
        {
            UITexture uiLightOrSlot = UIBase.FindUITextureInAllChilds(tfListBoundBar, "QuestListBoundBarTexture" + i);
            if (uiLightOrSlot != null)
                uiLightOrSlot.m_bVisible = true;
        }

        // The slots past the count are hidden explicitly, so slots left over from a longer list
        // disappear.
        for (int i = iDrawAmount; i < 10; ++i)
        {
            UITexture uiLightOrSlot = UIBase.FindUITextureInAllChilds(tfListBoundBar, "QuestListBoundBarTexture" + i);
            if (uiLightOrSlot != null)
                uiLightOrSlot.m_bVisible = false;
        }

        UITexture uiLightTexture = UIBase.FindUITextureInAllChilds(tfListBoundBar, "QuestListBoundBarLightTexture");
        if (uiLightTexture == null)
            return;

        if(iDrawAmount == 0)
        {
            uiLightTexture.m_bVisible = false;
            return;
        }

        int iLightMoveIndex = 0;
        // Below ten positions the light follows the index one to one. Above that, the index is
        // scaled down onto the ten slots.
        if (uiQuestDragPoint.m_iDragHMaxMoveIndex < 10)
            iLightMoveIndex = uiQuestDragPoint.CurMoveHIndex;
        else
        {
            // Example: a maximum index of 19 gives 20 positions and a scale of 0.5, so index 7
            // maps to slot (int)3.5 = 3, and the last index, 19, maps to slot 9.
            float fScale = 10f / (uiQuestDragPoint.m_iDragHMaxMoveIndex + 1);
            iLightMoveIndex = (int)(uiQuestDragPoint.CurMoveHIndex * fScale);
        }

        // The light moves down by whole slot heights, which assumes the slots are stacked at that
        // same height.
        uiLightTexture.m_Rect.y = uiLightTexture.m_Rect.height * iLightMoveIndex;
        uiLightTexture.m_bVisible = true;
    }

    /// <summary>
    /// Fills the cloned row "QuestListBar"+index. It returns early if any of its three parts is
    /// missing, and shows either the percentage text or the completed texture, never both.
    /// </summary>
    private void _SetUpQuestListBar(int index, string questName, int completePersent)
    {
        GameObject goDraggingPoint = GameObject.Find("QuestListDragPoint");
        if (goDraggingPoint == null)
            return;

        Transform tfQuestBar = UIBase.FindAllChilds(goDraggingPoint.transform, "QuestListBar" + index);
        if (tfQuestBar == null)
            return;

        UILabel uiNameLabel = UIBase.FindUILabelInAllChilds(tfQuestBar, "NameLabel");
        UILabel uiCompletedPersentLabel = UIBase.FindUILabelInAllChilds(tfQuestBar, "CompletedPersentLabel");
        UITexture uiCompletedTexture = UIBase.FindUITextureInAllChilds(tfQuestBar, "CompletedTexture");
        if (uiNameLabel == null || uiCompletedPersentLabel == null || uiCompletedTexture == null)
            return;

        uiNameLabel.m_strCaption = questName;

        if (completePersent >= 100)
        {
            uiCompletedPersentLabel.m_bVisible = false;
            uiCompletedTexture.m_bVisible = true;

        }
        else
        {
            uiCompletedTexture.m_bVisible = false;
            uiCompletedPersentLabel.m_bVisible = true;

            uiCompletedPersentLabel.m_strCaption = completePersent.ToString() + "%";
        }
    }

    /// <summary>
    /// Fills one of the reward bars Bar1 to Bar3 under "RewardInfo". If the icon cannot be loaded,
    /// the caption and the completed marker are left as they were.
    /// </summary>
    private void _SetUpRewardInfoBar(int index, int itemID, int rewardValue, bool isCompleted)
    {
        GameObject goRewardInfo = GameObject.Find("RewardInfo");
        if (goRewardInfo == null)
            return;

        Transform tfRewardBar = UIBase.FindAllChilds(goRewardInfo.transform, "Bar" + index);
        if (tfRewardBar == null)
            return;

        UILabel uiRewardValueLabel = UIBase.FindUILabelInAllChilds(tfRewardBar, "QuestRewardValueLabel");
        UITexture uiCompletedTexture = UIBase.FindUITextureInAllChilds(tfRewardBar, "QuestRewardCompletedTexture");
        UITexture uiQuestRewardIconTexture = UIBase.FindUITextureInAllChilds(tfRewardBar, "QusetRewardIcon");
        if (uiRewardValueLabel == null || uiCompletedTexture == null || uiQuestRewardIconTexture == null)
            return;

        Texture2D texture = _GetRewardTextute(itemID);
        if (texture == null)
            return;

        uiQuestRewardIconTexture.m_Texture = texture;
        // Shows the amount as a multiplier, for example "X50" for a reward value of 50.
        uiRewardValueLabel.m_strCaption = "X" + rewardValue;
        uiCompletedTexture.m_bVisible = isCompleted;
    }

    /// <summary>
    /// Resolves a reward icon. IDs from 10000 up are item table keys whose icon name comes from
    /// that table. Below 10000, only the codes 1, 2 and 3 have names, matching the Silver, Gold and
    /// Exp codes built in _CreateQuestInfoList.
    /// </summary>
    private Texture2D _GetRewardTextute(int itemID)
    {
        string CheckName = string.Empty;
        if (itemID < 10000)
        {
            switch (itemID)
            {
                case 1:
                    CheckName = "A0008";
                    break;

                case 2:
                    CheckName = "A0014";
                    break;

                case 3:
                    CheckName = "k13_icon_1";
                    break;
            }
        }
        else
        {
            CheckName = CommonData.m_pItemTable.m_mapEntry[itemID].m_sIcon;
        }

        // Resources.Load returns null when nothing exists at the path, and callers treat a null
        // texture as "no reward to show".
        return (Texture2D)Resources.Load("Icon/Resources/" + CheckName) as Texture2D;
    }

    /// <summary>
    /// Fills the detail panel for one quest. Every label and texture must exist, or nothing
    /// changes. Each reward slot is shown or hidden on its own, depending on whether its icon
    /// loads.
    /// </summary>
    private void _SetUpQuestInfo(string strQuestName,
        string strContent,
        int itemID1,
        int rewardValue1,
        int itemID2,
        int rewardValue2)
    {
        GameObject goQuestInfo = GameObject.Find("QuestInfo");
        if (goQuestInfo == null)
            return;

        UILabel uiNameLabel = UIBase.FindUILabelInAllChilds(goQuestInfo.transform, "QuestNameLabel");
        UILabel uiContentLabel = UIBase.FindUILabelInAllChilds(goQuestInfo.transform, "QuestContentLabel");
        if (uiNameLabel == null || uiContentLabel == null)
            return; 

        UIBase uiReward1 = UIBase.FindUIBaseInAllChilds(goQuestInfo.transform, "Reward1");
        if(uiReward1 == null)
            return;

        UIBase uiReward2 = UIBase.FindUIBaseInAllChilds(goQuestInfo.transform, "Reward2");
        if (uiReward2 == null)
            return;

        UITexture uiRewardTexture1 = UIBase.FindUITextureInAllChilds(uiReward1.transform, "QuestRewardTexture");
        UILabel uiRewardLabel1 = UIBase.FindUILabelInAllChilds(uiReward1.transform, "QuestRewardLabel");
        UITexture uiRewardTexture2 = UIBase.FindUITextureInAllChilds(uiReward2.transform, "QuestRewardTexture");
        UILabel uiRewardLabel2 = UIBase.FindUILabelInAllChilds(uiReward2.transform, "QuestRewardLabel");
        if (uiRewardTexture1 == null || uiRewardLabel1 == null || uiRewardTexture2 == null || uiRewardLabel2 == null)
            return;

        uiNameLabel.m_strCaption = strQuestName;
        uiContentLabel.m_strCaption = strContent;

        Texture2D rewardTexture1 = _GetRewardTextute(itemID1);
        Texture2D rewardTexture2 = _GetRewardTextute(itemID2);
        // A reward whose icon fails to load hides its whole slot, so a stale icon and amount from
        // a previously selected quest are not left showing.
        if(rewardTexture1 == null)
            uiReward1.m_bVisible = false;
        else
        {
            uiReward1.m_bVisible = true;
            uiRewardTexture1.m_Texture = rewardTexture1;
            uiRewardLabel1.m_strCaption = "X" + rewardValue1;
        }

        if (rewardTexture2 == null)
            uiReward2.m_bVisible = false;
        else
        {
            uiReward2.m_bVisible = true;
            uiRewardTexture2.m_Texture = rewardTexture2;
            uiRewardLabel2.m_strCaption = "X" + rewardValue2;
        }
    }

    /// <summary>
    /// Reads the list as it was last built and does not rebuild it. Indexes at or beyond the count
    /// are ignored.
    /// </summary>
    public void SetUpQuestInfo(int index)
    {
        if (index >= m_QuestInfoList.Count)
            return;

		_SetUpQuestInfo(m_QuestInfoList[index].m_strName, 
			m_QuestInfoList[index].m_strContent, 
			m_QuestInfoList[index].m_iItemID1, 
			m_QuestInfoList[index].m_iRewardValue1, 
			m_QuestInfoList[index].m_iItemID2, 
			m_QuestInfoList[index].m_iRewardValue2);
    }

    /// <summary>
    /// The order matters. The rows must be cloned before _SetUpQuestListBar can find them by name,
    /// and the details for quest 0 are shown only when at least one quest exists.
    /// </summary>
    private void _ReflushQuestFromList()
    {
        _ReflushQuestList(m_QuestInfoList.Count);
        ReflushQuestListAlert(0);
        for (int i = 0; i < m_QuestInfoList.Count;++i )
        {
            _SetUpQuestListBar(i, m_QuestInfoList[i].m_strName, m_QuestInfoList[i].m_iCompletedPersent);
        }

        if(m_QuestInfoList.Count > 0)
            SetUpQuestInfo(0);
    }

    /// <summary>
    /// Appends one record to the shared static list. Only _CreateQuestInfoList calls it, right
    /// after the list has been replaced.
    /// </summary>
    private static void _AddQuestInfoToList(string name, 
        string content, 
        int itemID1, 
        int rewardValue1, 
        int itemID2, 
        int rewardValue2, 
        int completedPersent)
    {
        QuestInfo questInfo = new QuestInfo();

        questInfo.m_strName = name;
        questInfo.m_strContent = content;
        questInfo.m_iItemID1 = itemID1;
        questInfo.m_iRewardValue1 = rewardValue1;
        questInfo.m_iItemID2 = itemID2;
        questInfo.m_iRewardValue2 = rewardValue2;
        questInfo.m_iCompletedPersent = completedPersent;

        m_QuestInfoList.Add(questInfo);
    }

    /// <summary>
    /// Writes the text of content entry 5002, a space, and then the counts, for example
    /// "&lt;text&gt; 3/10".
    /// </summary>
    private void _SetUpTitleBox(int friendAmount, int friendMaxAmount)
    {
        GameObject goTitleBox = GameObject.Find("TitleBox");
        if (goTitleBox == null)
            return;

        UILabel uiFriendInfoLabel = UIBase.FindUILabelInAllChilds(goTitleBox.transform, "FriendInfoLabel");
        if (uiFriendInfoLabel == null)
            return;

        uiFriendInfoLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[5002].m_Text + " " 
            + friendAmount + "/" + friendMaxAmount;
    }

    /// <summary>
    /// Marks the three milestone rewards for the saved quest level. It needs a positive
    /// "Quest_PlayerLV" and all three reward entries (keys 101, 102 and 103), or it leaves the bars
    /// untouched.
    /// </summary>
    private void _ReflushRewardInfo()
    {
        int iAchievementLevelForQuest = MPlayerPrefab.GetInt("Quest_PlayerLV", -1);
        if (iAchievementLevelForQuest <= 0)
            return;

        QuestRewardTableEntry atEntry1 = CommonData.m_pQuestRewardTable.FindEntryByLV(iAchievementLevelForQuest, 101);
        QuestRewardTableEntry atEntry2 = CommonData.m_pQuestRewardTable.FindEntryByLV(iAchievementLevelForQuest, 102);
        QuestRewardTableEntry atEntry3 = CommonData.m_pQuestRewardTable.FindEntryByLV(iAchievementLevelForQuest, 103);
        if (atEntry1 == null
            || atEntry2 == null
            || atEntry3 == null)
        {
            return;
        }

        int iQuestCompletedSize = m_PC.m_AchievementCheck.CompletedQuestSize;

        // Each milestone is reached at a completed-quest count of 3, 4 and 5. With 4 completed,
        // bars 1 and 2 are marked and bar 3 is not.
        bool isCompleted1 = iQuestCompletedSize >= 3;
        bool isCompleted2 = iQuestCompletedSize >= 4;
        bool isCompleted3 = iQuestCompletedSize >= 5;

        // Item rewards pass the real item ID. Other rewards pass the enum's integer value, which
        // _GetRewardTextute resolves only when it is 1, 2 or 3.
        if(atEntry1.m_RewardType == QuestRewardTableEntry.RewardType.Item)
            _SetUpRewardInfoBar(1, atEntry1.m_iItemID, atEntry1.m_iRewardValue, isCompleted1);
        else
            _SetUpRewardInfoBar(1, (int)atEntry1.m_RewardType, atEntry1.m_iRewardValue, isCompleted1);

        if (atEntry2.m_RewardType == QuestRewardTableEntry.RewardType.Item)
            _SetUpRewardInfoBar(2, atEntry2.m_iItemID, atEntry2.m_iRewardValue, isCompleted2);
        else
            _SetUpRewardInfoBar(2, (int)atEntry2.m_RewardType, atEntry2.m_iRewardValue, isCompleted2);

        if (atEntry3.m_RewardType == QuestRewardTableEntry.RewardType.Item)
            _SetUpRewardInfoBar(3, atEntry3.m_iItemID, atEntry3.m_iRewardValue, isCompleted3);
        else
            _SetUpRewardInfoBar(3, (int)atEntry3.m_RewardType, atEntry3.m_iRewardValue, isCompleted3);
    }

    /// <summary>
    /// Swaps the label's font for the current language's font, loaded from "Font/0_&lt;name&gt;".
    /// For "ENG", the last "_" segment of the label's current font name is kept as a suffix, so a
    /// font ending "_24" becomes "0_ENG_24". That suffix is only read when the old name contains an
    /// underscore.
    /// </summary>
    private void _UseCurrentLanguage(UILabel label)
    {
        string curFontName = "0_" + MutiLanguage.GetCurFontName();

        string[] splitSplit = label.m_CustomStyle.font.name.Split('_');
        if(splitSplit.Length >= 2)
        {
            if(curFontName == "0_ENG")
                label.m_CustomStyle.font = Resources.Load("Font/" + curFontName + "_" + splitSplit[splitSplit.Length-1]) as Font;
            else
                label.m_CustomStyle.font = Resources.Load("Font/" + curFontName) as Font;
        }
        else
            label.m_CustomStyle.font = Resources.Load("Font/" + curFontName) as Font;
    }
    /// <summary>
    /// "TW" uses its own content table, and every other language uses the default one. The entry
    /// IDs read in this class (5001 to 5005) are expected to exist in both.
    /// </summary>
    private static CUIContentTable _GetCurUIContentTable()
    {
        string curLanguage = MutiLanguage.GetCurLanguage();
        if (curLanguage == "TW")
            return CommonData.m_pUIContentTableTW;

        return CommonData.m_pUIContentTable;
    }
    /// <summary>
    /// Waits in a busy loop until the shared tables report ready, because Start and the list
    /// building read them right away. It then creates the player object that m_PC refers to.
    /// </summary>
    private void Awake()
    {
        while (!CommonData.ReadyToUse)
        { }

        MPlayerPrefab.CheckInit();

        GameObject anOb = new GameObject("MainPlayer");
        m_PC = anOb.AddComponent<CMainPlayer>();
    }

    // Use this for initialization
	private void Start() 
    {
        // The player data is loaded before the saved quest level is checked. With no positive
        // level saved, AchievementCheck.ReassignQuest runs for this player before the quest list
        // is built.
        m_PC.LoadData();
        int iAchievementLevelForQuest = MPlayerPrefab.GetInt("Quest_PlayerLV", -1);
        if (iAchievementLevelForQuest <= 0)
            AchievementCheck.ReassignQuest(m_PC);


        Transform goDragPoint = null;
        goDragPoint = UIBase.FindAllChilds (this.transform, "QuestListDragPoint");
        if(goDragPoint != null)
        {
            UIDragPoint uiDragPoint = goDragPoint.GetComponent<UIDragPoint>();
            if(uiDragPoint != null)
            {
                // A finished drag refreshes the arrows and the indicator through the static
                // handler.
                uiDragPoint.OnDragEnd = OnQuestListDragEnd;
            }
        }

        // The variable is reused here for the arrow container, and later for the HUD wrapper.
        goDragPoint = UIBase.FindAllChilds (this.transform, "QuestListAlert");
        if (goDragPoint != null)
        {
            Transform goAlertIconUp = UIBase.FindAllChilds(goDragPoint, "AlertIconUp");
            if(goAlertIconUp != null)
            {
                UITextureButton uiAlertIconUp = goAlertIconUp.gameObject.GetComponent<UITextureButton>();
                if(uiAlertIconUp != null)
                    uiAlertIconUp.OnClick = OnQuestListAlertUpClick;
            }

            Transform goAlertIconDown = UIBase.FindAllChilds(goDragPoint, "AlertIconDown");
            if (goAlertIconDown != null)
            {
                UITextureButton uiAlertIconDown = goAlertIconDown.gameObject.GetComponent<UITextureButton>();
                if (uiAlertIconDown != null)
                    uiAlertIconDown.OnClick = OnQuestListAlertDownClick;
            }
        }

        // The HUD's GUIDraw becomes the wrapper's draw delegate, so the HUD draws as part of this
        // page's UI pass with m_PC as its player.
        goDragPoint = UIBase.FindAllChilds(this.transform, "PlayerHUDWrap");

        GameObject goPlayerHUD = GameObject.Find("PlayerHUD");
        if (goDragPoint != null && goPlayerHUD != null)
        {
            MPlayerHUD hudUI = goPlayerHUD.GetComponent<MPlayerHUD>();
            hudUI.SetPlayer(m_PC);
            UIWrap uiUIWrap = goDragPoint.gameObject.GetComponent<UIWrap>();
            if (uiUIWrap != null && hudUI != null)
            {
                uiUIWrap.m_delDraw = new UIWrap.UIWrapFunction(hudUI.GUIDraw);
            }
        }

        // The static list must be filled before _ReflushQuestFromList, which reads it without
        // rebuilding it.
        _CreateQuestInfoList();
        _ReflushQuestFromList();

        // The fonts of the detail panel labels are switched to the current language here, after
        // the first quest's text was written by _ReflushQuestFromList.
        GameObject goQuestInfo = GameObject.Find("QuestInfo");
        if(goQuestInfo != null)
        {
            UILabel uiNameLabel = UIBase.FindUILabelInAllChilds(goQuestInfo.transform, "QuestNameLabel");
            UILabel uiContentLabel = UIBase.FindUILabelInAllChilds(goQuestInfo.transform, "QuestContentLabel");
            if (uiNameLabel != null && uiContentLabel != null)
            {
                _UseCurrentLanguage(uiNameLabel);
                _UseCurrentLanguage(uiContentLabel);
            }

            Transform tfReward1 = UIBase.FindAllChilds(goQuestInfo.transform, "Reward1");
            Transform tfReward2 = UIBase.FindAllChilds(goQuestInfo.transform, "Reward2");
            if (tfReward1 != null && tfReward2 != null)
            {
                UILabel uiReward1Label = UIBase.FindUILabelInAllChilds(tfReward1, "QuestRewardLabel");
                UILabel uiReward2Label = UIBase.FindUILabelInAllChilds(tfReward2, "QuestRewardLabel");
                if (uiReward1Label != null && uiReward2Label != null)
                {
                    _UseCurrentLanguage(uiReward1Label);
                    _UseCurrentLanguage(uiReward2Label);
                }
            }
        }

        GameObject goRewardInfo = GameObject.Find("RewardInfo");
        if(goRewardInfo != null)
        {
            for(int i = 1; i <= 3; ++i)
            {
                Transform tfRewardBar = UIBase.FindAllChilds(goRewardInfo.transform, "Bar" + i);
                if(tfRewardBar != null)
                {
                    UILabel uiRewardLebelLabel = UIBase.FindUILabelInAllChilds(tfRewardBar, "QuestRewardLebel");
                    UILabel uiRewardValueLabel = UIBase.FindUILabelInAllChilds(tfRewardBar, "QuestRewardValueLabel");
                    if(uiRewardLebelLabel != null && uiRewardValueLabel != null)
                    {
                        // Bars 1 to 3 take their captions from content entries 5003, 5004 and 5005
                        // (5002+i).
                        uiRewardLebelLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[5002 + i].m_Text;

                        _UseCurrentLanguage(uiRewardLebelLabel);
                        _UseCurrentLanguage(uiRewardValueLabel);
                    }
                }
            }
        }

        // Runs after the bar labels and fonts are set up, and fills in the icons, amounts and
        // completed markers.
        _ReflushRewardInfo();

        GameObject goTitleBox = GameObject.Find("TitleBox");
        if (goTitleBox != null)
        {
            UITexture uiAddMoreRequestTexture = UIBase.FindUITextureInAllChilds(goTitleBox.transform, "AddMoreRequestTexture");
            // The image path includes the language code, so each language needs its own
            // "QuestPage/<language>/k11_p02" texture. The path is loaded only when the texture
            // component is enabled.
            if(uiAddMoreRequestTexture != null && uiAddMoreRequestTexture.enabled == true)
                uiAddMoreRequestTexture.m_Texture = Resources.Load("QuestPage/" + MutiLanguage.GetCurLanguage() + "/k11_p02") as Texture2D; 

            UILabel uiTitleContentLabel = UIBase.FindUILabelInAllChilds(goTitleBox.transform, "ContentLabel");
            if (uiTitleContentLabel != null)
            {
                uiTitleContentLabel.m_strCaption = _GetCurUIContentTable().m_mapEntry[5001].m_Text; 
                _UseCurrentLanguage(uiTitleContentLabel);
            }

            UILabel uiFriendInfoLabel = UIBase.FindUILabelInAllChilds(goTitleBox.transform, "FriendInfoLabel");
            if (uiFriendInfoLabel != null)
            {
                _UseCurrentLanguage(uiFriendInfoLabel);
            }
        }


        // Runs after the list is built, so the slots reflect the final drag range.
        ReflushQuestListBoundBar();



        CUIPrompt.Popup(17);
	}
	
	// Update is called once per frame
	private void Update ()
	{

	}

    private void _ProcessGUISkin()
    {
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
    }
	
	/// <summary>
	/// Runs on every GUI event. It applies the skin first, so the UI tree update draws with it.
	/// </summary>
	private void OnGUI()
	{	
        _ProcessGUISkin();
        UIBase.ExplorUpdateUI(this.transform);
    }

    /// <summary>
    /// Replaces the shared list and then fills it from save slots "QuestID_1" to "QuestID_6", so it
    /// holds at most six quests. Any slot whose quest, text or reward entry is missing is skipped.
    /// The list is already replaced and empty when it returns null because the data is not ready.
    /// </summary>
    private static List<QuestInfo> _CreateQuestInfoList()
    {
        m_QuestInfoList = new List<QuestInfo>();
        if (!CommonData.ReadyToUse)
            return null;

        for(int i = 1; i <= 6; ++i)
        {
            QuestTableEntry atEntry = CommonData.m_pQuestTable.FindEntryByID(MPlayerPrefab.GetInt("QuestID_" + i, 0));
            if(atEntry == null)
                continue;

            QuestTextTableEntry textEntry = CommonData.m_pQuestTextTable.FindEntryByID(atEntry.m_iQuestTextID);
            // The reward is chosen by the saved player level "PC_Lv" (default 1) together with the
            // quest's own level.
            QuestRewardTableEntry rewardEntry = CommonData.m_pQuestRewardTable.FindEntryByLV(MPlayerPrefab.GetInt("PC_Lv", 1), atEntry.m_iQuestLV);
            if(textEntry == null || rewardEntry == null)
                continue;

            // The reward code becomes 1 for Silver, 2 for Gold, 3 for Exp, or the item ID for
            // Item. Any other type stays 0.
            int iRewardType = 0;
            switch(rewardEntry.m_RewardType)
            {
                case QuestRewardTableEntry.RewardType.Silver:
                    iRewardType = 1;
                    break;

                case QuestRewardTableEntry.RewardType.Gold:
                    iRewardType = 2;
                    break;

                case QuestRewardTableEntry.RewardType.Exp:
                    iRewardType = 3;
                    break;

                case QuestRewardTableEntry.RewardType.Item:
                    iRewardType = rewardEntry.m_iItemID;
                    break;
            }

            // Progress is stored per quest ID. Quest 42, for example, reads "Quest_42", and the
            // value defaults to 0 when nothing is saved.
            int iCurValue = MPlayerPrefab.GetInt("Quest_" + atEntry.m_iQuestID, 0);
            // The second reward is always passed as item 0 with value 0, so each entry carries a
            // single reward.
            _AddQuestInfoToList(textEntry.m_strQuestName, 
                textEntry.m_strQuestContent, 
                iRewardType, 
                rewardEntry.m_iRewardValue, 
                0, 
                0, 
                iCurValue);
        }

        return m_QuestInfoList;
    }
}
