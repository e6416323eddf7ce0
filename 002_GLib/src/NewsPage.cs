/*
 * Drives a news screen built on the UIBase widget tree: a row of five daily rewards joined by four
 * lines, and a vertically dragged list of friend bars. Start finds the line and reward transforms
 * by name and copies day-completion flags from a FakeData object. It fills reward icons and
 * amounts from two misc-table entries, then wires the return button, the drag-end callback and the
 * player HUD draw delegate. Last, it clones one friend bar for each FakeData child. OnGUI applies
 * the optional skin and walks the widget tree on every GUI pass.
 */
using UnityEngine;

public class NewsPage : MonoBehaviour
{
    public GUISkin m_Skin;

    /// <summary>
    /// Reward slots found under DailyRewardMap by _GetDailyRewardTransform; any of them may stay
    /// null, and _SetUpDailyReward then skips that slot.
    /// </summary>
    Transform m_transDailyReward1;
    Transform m_transDailyReward2;
    Transform m_transDailyReward3;
    Transform m_transDailyReward4;
    Transform m_transDailyReward5;

    /// <summary>
    /// Connector lines between rewards; line N is lit from day N's flag, so day 5 has no line of
    /// its own.
    /// </summary>
    Transform m_transDailyLine1;
    Transform m_transDailyLine2;
    Transform m_transDailyLine3;
    Transform m_transDailyLine4;
    
    /// <summary>
    /// Per-day completion flags copied from the FakeData DailyLine component and later read to pick
    /// each reward's symbol.
    /// </summary>
    bool m_bIsCompleteDay1 = false;
    bool m_bIsCompleteDay2 = false;
    bool m_bIsCompleteDay3 = false;
    bool m_bIsCompleteDay4 = false;
    bool m_bIsCompleteDay5 = false;

    /// <summary>
    /// Bound to ReturnSceneBtn in Start; it switches to the MainPage scene.
    /// </summary>
    static void OnReturnSceneBtnClick(UITextureButton ui)
    {
        CommonData.LoadScene("MainPage");
    }

    /// <summary>
    /// GUI.skin is replaced only when a skin is assigned; with none, whatever skin is current stays
    /// in use.
    /// </summary>
    void _ProcessGUISkin()
    {
        if (m_Skin)
        {
            GUI.skin = m_Skin;
        }
    }

    /// <summary>
    /// Static so it can be stored in UIDragPoint.OnDragEnd. It reaches the NewsPage instance
    /// through the TheMain object and passes the vertical drag distance, current y minus touch-down
    /// y, to ReflushFriendBarAlert. If either lookup fails, the arrows keep their state.
    /// </summary>
    static void OnFriendBarDragEnd(UIDragPoint ui, UIDragPoint.DragInfo dragInfo)
    {
        GameObject newsPage = GameObject.Find("TheMain");
        if (newsPage == null)
        {
            return;
        }
        NewsPage uiNews = newsPage.GetComponent<NewsPage>();
        if (uiNews == null)
        {
            return;
        }
        uiNews.ReflushFriendBarAlert(dragInfo.m_CurPos.y - dragInfo.m_TouchPos.y);
    }


    /// <summary>
    /// Empties the friend list before it is rebuilt. Every child of FriendBarDragPoint except
    /// AFirstDraw is destroyed. AFirstDraw itself is kept, and only its own children are removed;
    /// these are the chain pieces that _ReflushFriendBarList adds.
    /// </summary>
    void _ClearFriendBarList()
    {
        // clear prev wrapcontent displaylist
        GameObject dragPointParent = GameObject.Find("FriendBarDragPoint");
        if (dragPointParent == null)
        {
            return;
        }
        // Detaching each child with parent = null shrinks childCount at once, so this loop runs
        // backward and no unvisited sibling shifts into an already visited slot.
        for (int i = dragPointParent.transform.childCount - 1; i >= 0; --i)
        {
            Transform child = dragPointParent.transform.GetChild(i);
            if (child == null)
            {
                continue;
            }

            if (child.gameObject.name != "AFirstDraw")
            {
                child.parent = null;
                GameObject.DestroyObject(child.gameObject);
            }
            else
            {
                // Child 0 is taken each time because detaching it shifts the rest down; the loop
                // ends when AFirstDraw has no children left.
                for (; child.childCount != 0; )
                {
                    Transform childchild = child.GetChild(0);
                    childchild.parent = null;
                    GameObject.DestroyObject(childchild.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the list with amount bars. It needs FriendBarDragPoint with a UIDragPoint, an
    /// AFirstDraw child, and both TemplateFriendBar and TemplateFriendBarChain. If any of these is
    /// missing, it stops after clearing.
    /// </summary>
    void _ReflushFriendBarList(int amount)
    {
        _ClearFriendBarList();

        GameObject dragPointParent = GameObject.Find("FriendBarDragPoint");
        if (dragPointParent == null)
        {
            return;
        }
        UIDragPoint dragPoint = dragPointParent.GetComponent<UIDragPoint>();
        if (dragPoint == null)
        {
            return;
        }

        UIBase firstPageUIBase = UIBase.FindUIBaseInAllChilds(dragPoint.transform, "AFirstDraw");
        if (firstPageUIBase == null)
        {
            return;
        }

        // Prepare template
        GameObject templateFriendBar = GameObject.Find("TemplateFriendBar");
        GameObject templateFriendBarChain = GameObject.Find("TemplateFriendBarChain");
        if (templateFriendBar != null && templateFriendBarChain != null)
        {
            // main
            for (int indexFriendBar = 0; indexFriendBar < amount; ++indexFriendBar)
            {
                // Bars are named FriendBar0, FriendBar1 and so on, and _SetUpFriendBar finds them
                // by these names. Each bar sits one height below the previous one; with height 80,
                // bar 2 is at y 160.
                Transform TFriendBar = (Transform)Transform.Instantiate(templateFriendBar.transform);
                TFriendBar.gameObject.name = "FriendBar" + indexFriendBar;
                UIBase uiFriendBar = TFriendBar.gameObject.GetComponent<UIBase>();
                if (uiFriendBar != null)
                {
                    TFriendBar.parent = dragPoint.gameObject.transform;
                    uiFriendBar.m_Rect.x = 0;
                    uiFriendBar.m_Rect.y = uiFriendBar.m_Rect.height * indexFriendBar;
                }

                // Each bar's chain piece goes under AFirstDraw rather than under the drag point,
                // at the same y offset as its bar.
                Transform TFriendBarChain = (Transform)Transform.Instantiate(templateFriendBarChain.transform);
                TFriendBarChain.gameObject.name = "FriendBarChain" + indexFriendBar;
                UIBase uiFriendBarChain = TFriendBarChain.gameObject.GetComponent<UIBase>();
                if (uiFriendBarChain != null)
                {
                    TFriendBarChain.parent = firstPageUIBase.gameObject.transform;
                    uiFriendBarChain.m_Rect.y = uiFriendBar.m_Rect.height * indexFriendBar;
                }
            }
            // drag enable
            if (amount < 4)     
            {
                dragPoint.m_bAutoHDragProcess = false;
            }
            else
            {
                dragPoint.m_bAutoHDragProcess = true;
                dragPoint.m_iDragHMaxMoveIndex = amount - 4;
                dragPoint.CurMoveHIndex = 0;
            }
        }
    }

    /// <summary>
    /// When isSymbolOn is true, symbol2 is shown and symbol1 hidden; otherwise it is the reverse.
    /// If either child is missing, nothing changes.
    /// </summary>
    void _InitDailyRewardSymbol(Transform rewardTrans, bool isSymbolOn)
    {
        UIBase uiOn = UIBase.FindUIBaseInAllChilds(rewardTrans, "symbol1");
        if (uiOn == null)
        {
            return;
        }
        UIBase uiOff = UIBase.FindUIBaseInAllChilds(rewardTrans, "symbol2");
        if (uiOff == null)
        {
            return;
        }

        if (isSymbolOn)
        {
            uiOff.m_bVisible = true;
            uiOn.m_bVisible = false;
        }
        else
        {
            uiOff.m_bVisible = false;
            uiOn.m_bVisible = true;
        }
    }

    /// <summary>
    /// Hides all seven money icons, then shows the one for moneyType: 0 shows Money1, up to 6 for
    /// Money7. A value of 7 passes the range check but matches no case, so all icons stay hidden. A
    /// value outside 0 to 7, or any missing icon, returns before anything is hidden.
    /// </summary>
    void _InitDailyRewardMoney(Transform rewardTrans, int moneyType)
    {
        if (moneyType < 0 || moneyType > 7)
        {
            return;
        }
        UIBase uiMoneyRice = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money1");
        if (uiMoneyRice == null)
        {
            return;
        }
        UIBase uiMoneyCash = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money2");
        if (uiMoneyCash == null)
        {
            return;
        }
        UIBase uiMoneySP = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money3");
        if (uiMoneySP == null)
        {
            return;
        }
        UIBase uiMoneyDark = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money4");
        if (uiMoneyDark == null)
        {
            return;
        }
        UIBase uiMoneyVIP = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money5");
        if (uiMoneyVIP == null)
        {
            return;
        }
        UIBase uiMoneyWorld = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money6");
        if (uiMoneyWorld == null)
        {
            return;
        }
        UIBase uiMoneyNature = UIBase.FindUIBaseInAllChilds(rewardTrans, "Money7");
        if (uiMoneyNature == null)
        {
            return;
        }
        uiMoneyRice.m_bVisible = false;
        uiMoneyCash.m_bVisible = false;
        uiMoneySP.m_bVisible = false;
        uiMoneyDark.m_bVisible = false;
        uiMoneyVIP.m_bVisible = false;
        uiMoneyWorld.m_bVisible = false;
        uiMoneyNature.m_bVisible = false;
        switch(moneyType)
        {
            case 0:
                {
                    uiMoneyRice.m_bVisible = true;
                }
                break;
            case 1:
                {
                    uiMoneyCash.m_bVisible = true;
                }
                break;
            case 2:
                {
                    uiMoneySP.m_bVisible = true;
                }
                break;
            case 3:
                {
                    uiMoneyDark.m_bVisible = true;
                }
                break;
            case 4:
                {
                    uiMoneyVIP.m_bVisible = true;
                }
                break;
            case 5:
                {
                    uiMoneyWorld.m_bVisible = true;
                }
                break;
            case 6:
                {
                    uiMoneyNature.m_bVisible = true;
                }
                break;
        }
    }

    void _InitDailyRewardLabel(Transform rewardTrans, string strReward)
    {
        UILabel uiLabelVal = UIBase.FindUILabelInAllChilds(rewardTrans, "RewardLabel");
        if (uiLabelVal == null)
        {
            return;
        }
        uiLabelVal.m_strCaption = strReward;
    }

    /// <summary>
    /// Applies the symbol, the currency icon and the amount label to one reward slot. Each step
    /// looks up its own children and gives up on its own, so a slot can end up only partly updated.
    /// </summary>
    void _SetUpDailyReward(Transform rewardTrans, bool isSymbolOn, int moneyType, string strReward)
    {
        if (rewardTrans == null)
        {
            return;
        }
        _InitDailyRewardSymbol(rewardTrans, isSymbolOn);
        _InitDailyRewardMoney(rewardTrans, moneyType);
        _InitDailyRewardLabel(rewardTrans, strReward);
    }

    /// <summary>
    /// Without DailyRewardMap the five fields keep their previous values, which are null on first
    /// use.
    /// </summary>
    void _GetDailyRewardTransform()
    {
        GameObject map = GameObject.Find("DailyRewardMap");
        if (map == null)
        {
            return;
        }
        m_transDailyReward1 = UIBase.FindAllChilds(map.transform, "DailyReward1");
        m_transDailyReward2 = UIBase.FindAllChilds(map.transform, "DailyReward2");
        m_transDailyReward3 = UIBase.FindAllChilds(map.transform, "DailyReward3");
        m_transDailyReward4 = UIBase.FindAllChilds(map.transform, "DailyReward4");
        m_transDailyReward5 = UIBase.FindAllChilds(map.transform, "DailyReward5");
    }

    /// <summary>
    /// Shows LineLight and hides LineDark when isLightOn is true; otherwise it is the reverse.
    /// </summary>
    void _SetUpDailyLine(Transform lineTrans, bool isLightOn)
    {
        if (lineTrans == null)
        {
            return;
        }
        UIBase uiOff = UIBase.FindUIBaseInAllChilds(lineTrans, "LineDark");
        if (uiOff == null)
        {
            return;
        }
        UIBase uiOn = UIBase.FindUIBaseInAllChilds(lineTrans, "LineLight");
        if (uiOn == null)
        {
            return;
        }
        
        if (isLightOn)
        {
            uiOn.m_bVisible = true;
            uiOff.m_bVisible = false;
        }
        else
        {
            uiOn.m_bVisible = false;
            uiOff.m_bVisible = true;
        }
    }

    void _GetDailyRewardLineTransform()
    {
        GameObject map = GameObject.Find("DailyRewardMap");
        if (map == null)
        {
            return;
        }
        m_transDailyLine1 = UIBase.FindAllChilds(map.transform, "DailyLine1");
        m_transDailyLine2 = UIBase.FindAllChilds(map.transform, "DailyLine2");
        m_transDailyLine3 = UIBase.FindAllChilds(map.transform, "DailyLine3");
        m_transDailyLine4 = UIBase.FindAllChilds(map.transform, "DailyLine4");
    }
    
    /// <summary>
    /// Updates the up and down arrows of the friend list. CalDragEndHValue turns the vertical drag
    /// distance into the step index where the list comes to rest. The up arrow hides at step 0 and
    /// the down arrow at the maximum step, so with maximum 2 and step 1 both arrows show. A hidden
    /// drag point, or a maximum below 1, hides both arrows.
    /// </summary>
    public void ReflushFriendBarAlert(float dragValue)
    {
        Transform friendBarAlert = UIBase.FindAllChilds(this.transform, "FriendBarAlert");
        if (friendBarAlert == null)
        {
            return;
        }
        Transform AlertIconUp = UIBase.FindAllChilds(friendBarAlert, "AlertIconUp");
        if (AlertIconUp == null)
        {
            return;
        }
        UIBase uiAlertIconUp = AlertIconUp.gameObject.GetComponent<UIBase>();
        if (uiAlertIconUp == null)
        {
            return;
        }
        Transform AlertIconDown = UIBase.FindAllChilds(friendBarAlert, "AlertIconDown");
        if (AlertIconDown == null)
        {
            return;
        }
        UIBase uiAlertIconDown = AlertIconDown.gameObject.GetComponent<UIBase>();
        if (uiAlertIconDown == null)
        {
            return;
        }
        Transform friendBarParent = UIBase.FindAllChilds(this.transform, "FriendBarDragPoint");
        if (friendBarParent == null)
        {
            return;
        }
        UIDragPoint uiDragPoint = friendBarParent.gameObject.GetComponent<UIDragPoint>();
        if (uiDragPoint == null)
        {
            return;
        }

        if (!uiDragPoint.m_bVisible || uiDragPoint.m_iDragHMaxMoveIndex < 1)
        {
            uiAlertIconUp.m_bVisible = false;
            uiAlertIconDown.m_bVisible = false;
        }
        else
        { 
            int curIndex = 0;
            uiDragPoint.CalDragEndHValue(dragValue, ref curIndex);
            if (curIndex == 0)
            {
                uiAlertIconUp.m_bVisible = false;
            }
            else
            {
                uiAlertIconUp.m_bVisible = true;
            }
            if (curIndex == uiDragPoint.m_iDragHMaxMoveIndex)
            {
                uiAlertIconDown.m_bVisible = false;
            }
            else
            {
                uiAlertIconDown.m_bVisible = true;
            }
        }

    }

    /// <summary>
    /// Fills the labels of the bar named FriendBar plus the index. All four labels must exist, or
    /// none is changed. The level gets an LV. prefix, so 3 is shown as LV.3.
    /// </summary>
    void _SetUpFriendBar(int friendBarIndex, string strName, int expValue, int friendshipValue, int levelValue)
    {
        GameObject dragPointParent = GameObject.Find("FriendBarDragPoint");
        if (dragPointParent == null)
        {
            return;
        }
        Transform friendBarParent = UIBase.FindAllChilds(dragPointParent.transform, "FriendBar" + friendBarIndex);
        if (friendBarParent == null)
        {
            return;
        }
        UILabel uiUserName = UIBase.FindUILabelInAllChilds(friendBarParent, "UserNameLabel");
        if (uiUserName == null)
        {
            return;
        }
        UILabel uiExpLabel = UIBase.FindUILabelInAllChilds(friendBarParent, "ExpLabel");
        if (uiExpLabel == null)
        {
            return;
        }
        UILabel uiFriendshipLabel = UIBase.FindUILabelInAllChilds(friendBarParent, "FriendshipLabel");
        if (uiFriendshipLabel == null)
        {
            return;
        }
        UILabel uiLevelLabel = UIBase.FindUILabelInAllChilds(friendBarParent, "LevelLabel");
        if (uiLevelLabel == null)
        {
            return;
        }

        uiUserName.m_strCaption = strName;
        uiExpLabel.m_strCaption = expValue.ToString();
        uiFriendshipLabel.m_strCaption = friendshipValue.ToString();
        uiLevelLabel.m_strCaption = "LV." + levelValue.ToString();
    }

    /// <summary>
    /// Misc entries 10011 and 10012 give each day's reward type and amount at parameter positions 1
    /// to 5. The type is reduced by one before use as the money type, so a stored 1 shows Money1.
    /// An amount of 50 is shown as X50. The day flags must already have been copied by
    /// _SetUpDailyLineByFakeData.
    /// </summary>
    void _SetUpRewardFromMiscTable()
    {
        CMiscEntry rewardType = CommonData.m_pMiscTable.m_mapEntry[10011];
        CMiscEntry rewardNum = CommonData.m_pMiscTable.m_mapEntry[10012];
        if (rewardType == null || rewardNum == null)
        {
            return;
        }
        _SetUpDailyReward(m_transDailyReward1, m_bIsCompleteDay1, rewardType.m_Params[1] - 1, "X" + rewardNum.m_Params[1]);
        _SetUpDailyReward(m_transDailyReward2, m_bIsCompleteDay2, rewardType.m_Params[2] - 1, "X" + rewardNum.m_Params[2]);
        _SetUpDailyReward(m_transDailyReward3, m_bIsCompleteDay3, rewardType.m_Params[3] - 1, "X" + rewardNum.m_Params[3]);
        _SetUpDailyReward(m_transDailyReward4, m_bIsCompleteDay4, rewardType.m_Params[4] - 1, "X" + rewardNum.m_Params[4]);
        _SetUpDailyReward(m_transDailyReward5, m_bIsCompleteDay5, rewardType.m_Params[5] - 1, "X" + rewardNum.m_Params[5]);
    }

    /// <summary>
    /// Builds one bar for each child of FakeData's FriendBar object and resets the arrows for drag
    /// distance 0. It then fills bar i from child i. A child without FakeDataFriendBar keeps its
    /// cloned bar, but the labels keep the template's text.
    /// </summary>
    void _SetUpFriendBarByFakeData()
    {
        GameObject fakeData = GameObject.Find("FakeData");
        if (fakeData == null)
        {
            return;
        }
        Transform fakeTrans = UIBase.FindAllChilds(fakeData.transform, "FriendBar");
        if (fakeTrans == null)
        {
            return;
        }

        _ReflushFriendBarList(fakeTrans.childCount);
        ReflushFriendBarAlert(0);

        for (int i = 0; i < fakeTrans.childCount; ++i)
        {
            FakeDataFriendBar fakeFriendBar = fakeTrans.GetChild(i).gameObject.GetComponent<FakeDataFriendBar>();
            if (fakeFriendBar == null)
            {
                continue;
            }
            _SetUpFriendBar(i, fakeFriendBar.m_strName, fakeFriendBar.m_ExpValue, fakeFriendBar.m_FriendshipValue, fakeFriendBar.m_LevelValue);
        }
    }

    void _SetUpDailyLineByFakeData()
    {
        GameObject fakeData = GameObject.Find("FakeData");
        if (fakeData == null)
        {
            return;
        }
        Transform fakeTrans = UIBase.FindAllChilds(fakeData.transform, "DailyLine");
        if (fakeTrans == null)
        {
            return;
        }
        FakeDataDailyLine fakeDailyLine = fakeTrans.gameObject.GetComponent<FakeDataDailyLine>();
        if (fakeDailyLine == null)
        {
            return;
        }

        m_bIsCompleteDay1 = fakeDailyLine.m_bIsCompleteDay1;
        m_bIsCompleteDay2 = fakeDailyLine.m_bIsCompleteDay2;
        m_bIsCompleteDay3 = fakeDailyLine.m_bIsCompleteDay3;
        m_bIsCompleteDay4 = fakeDailyLine.m_bIsCompleteDay4;
        m_bIsCompleteDay5 = fakeDailyLine.m_bIsCompleteDay5;
        _SetUpDailyLine(m_transDailyLine1, fakeDailyLine.m_bIsCompleteDay1);
        _SetUpDailyLine(m_transDailyLine2, fakeDailyLine.m_bIsCompleteDay2);
        _SetUpDailyLine(m_transDailyLine3, fakeDailyLine.m_bIsCompleteDay3);
        _SetUpDailyLine(m_transDailyLine4, fakeDailyLine.m_bIsCompleteDay4);
    }

    void Awake()
    {
        while(!CommonData.ReadyToUse);
    }

    // Use this for initialization
    void Start()
    {
        // Lines are found before the fake data is applied, and the day flags it copies must be set
        // before the reward symbols are chosen.
        _GetDailyRewardLineTransform();
        _SetUpDailyLineByFakeData();
        _GetDailyRewardTransform();
        _SetUpRewardFromMiscTable();

        Transform theUI = null;

        theUI = UIBase.FindAllChilds(this.transform, "ReturnSceneBtn");
        if (theUI != null)
        {
            UITextureButton uiButton = theUI.GetComponent<UITextureButton>();
            uiButton.OnClick = OnReturnSceneBtnClick;
        }

        // When a drag on the friend list ends, the static handler updates the scroll arrows.
        theUI = UIBase.FindAllChilds(this.transform, "FriendBarDragPoint");
        if (theUI != null)
        {
            UIDragPoint uiDragPoint = theUI.GetComponent<UIDragPoint>();
            if (uiDragPoint != null)
            {
                uiDragPoint.OnDragEnd = OnFriendBarDragEnd;
            }
        }

        // When both objects are present, the PlayerHUDWrap widget draws through the MPlayerHUD
        // component of the PlayerHUD object.
        theUI = UIBase.FindAllChilds(this.transform, "PlayerHUDWrap");
        GameObject MPlayerHUD = GameObject.Find("PlayerHUD");
        if (theUI != null && MPlayerHUD != null)
        {
            global::MPlayerHUD playerHUD = MPlayerHUD.GetComponent<global::MPlayerHUD>();
            UIWrap uiPlayerHUD = theUI.gameObject.GetComponent<UIWrap>();
            if (uiPlayerHUD != null && playerHUD != null)
            {
                uiPlayerHUD.m_delDraw = playerHUD.GUIDraw;
            }
        }

        // Friend bars are built last, after the drag-end handler is bound.
        _SetUpFriendBarByFakeData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The skin is applied first on each GUI pass, so the widget tree walked by ExplorUpdateUI
    /// draws with it.
    /// </summary>
    void OnGUI()
    {
        _ProcessGUISkin();
        UIBase.ExplorUpdateUI(this.transform);
    }
}
