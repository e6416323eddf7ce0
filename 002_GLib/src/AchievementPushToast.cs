/*
 * Shows a slide-in toast for each pending achievement, completed quest or level tip queued on the
 * player, one at a time. Update advances a per-frame delegate through four phases.
 * AnimateNoneUpdate loads the head entry of the first non-empty list into the "AchiBackend" or
 * "Backend" panel. AnimatePushUpdate slides it in over 30 frames, AnimateKeepUpdate holds it for
 * 120 frames, and AnimatePopUpdate slides it back over 30 frames, removes that entry and returns
 * to the load phase. m_iCurAnimateCon is the frame counter all phases share, and it is reset at
 * each hand-over. SetPlayer must supply the player before anything runs, and GUIDraw must be
 * called from outside to draw the panels.
 */
using UnityEngine;
using System;

/// <summary>
/// 成就解鎖UI控制類別.
/// </summary>
public class AchievementPushToast : MonoBehaviour {
    /// <summary>
    /// Updateのデリゲート.
    /// </summary>
    private delegate void AnimateUpdate();

    /// <summary>
    /// プレイヤーキャラクター.
    /// </summary>
    private CMainPlayer m_PC             = null;

    /// <summary>
    /// 演出ステータス.
    /// </summary>
    private enum AnimateState
    {
        /// <summary>
        /// Only None is ever written to m_AnimateState; the running phase is tracked by which
        /// method m_AnimateUpdate points at.
        /// </summary>
        None,
        Push,
        Keep,
        Pop
    }

    /// <summary>
    /// 演出ステータス.
    /// </summary>
    private AnimateState m_AnimateState  = AnimateState.None;
    /// <summary>
    /// 現演出のコンディション.
    /// </summary>
    private int          m_iCurAnimateCon;
    /// <summary>
    /// 更新ステータス.
    /// </summary>
    private AnimateUpdate m_AnimateUpdate;

    /// <summary>
    /// 表示種類.
    /// </summary>
    private enum DisplayType
    {
        /// <summary>
        /// Chosen in AnimateNoneUpdate; it decides which panel the slide phases show and which
        /// player list AnimatePopUpdate shortens.
        /// </summary>
        None,
        Achievement,
        Quest,
        LevelTip
    }

    /// <summary>
    /// 表示種類.
    /// </summary>
    private DisplayType m_DisplayType    = DisplayType.None;

    /// <summary>
    /// 演出カウント(スライド)
    /// </summary>
    private int         m_iMaxPushAnimateCon = 30;

    /// <summary>
    /// 演出カウント(表示維持)
    /// </summary>
    private int         m_iMaxKeepAnimateCon = 120;

    /// <summary>
    /// 演出カウント(たたむ)
    /// </summary>
    private int         m_iMaxPopAnimateCon = 30;

    /// <summary>
    /// プレイヤーキャラクターの設置.
    /// </summary>
    /// <param name="player">プレイヤーキャラクター.</param>
    public void SetPlayer(CMainPlayer player)
    {
        // Until a player is set, Update returns at once, so no toast is loaded or animated.
        m_PC = player;
    }

    /// <summary>
    /// UI初期位置.
    /// </summary>
    private void _InitPos()
    {
        // Both panels get the same horizontal centring and start one full height above y = 0, the
        // same position AnimatePushUpdate computes at frame 0.
        UIBase tmpBase = UIBase.FindUIBaseInAllChilds(transform, "Backend");
        UIBase tmpBaseAchi = UIBase.FindUIBaseInAllChilds(transform, "AchiBackend");

        if (tmpBase != null)
        {
            // In these scenes, or with no level name loaded, x centres the panel on the real
            // screen width and converts to UI units: with Screen.width 1280, width 400 and ScaleX
            // 2, x = (640 - 400 / 2 * 2) / 2 = 120. Screen.width / 2 is integer division.
            if (CommonData.loadedLevelName == "Fighting_01" || CommonData.loadedLevelName == "ZenFighting" || CommonData.loadedLevelName == string.Empty)
            {
                tmpBase.m_Rect.x = (Screen.width / 2 - (tmpBase.m_Rect.width / 2.0f * CUICommon.ScaleX)) / CUICommon.ScaleX;
            }
            else
            {
                // Otherwise x is 512 minus half the width, left unscaled on 960x640 and 1136x640
                // and divided by ScaleX on every other resolution.
                if (CUICommon.Is960x640 || CUICommon.Is1136x640)
                {
                    tmpBase.m_Rect.x = (512.0f - tmpBase.m_Rect.width / 2.0f);
                }
                else
                {
                    tmpBase.m_Rect.x = ((512.0f - tmpBase.m_Rect.width / 2.0f) / CUICommon.ScaleX);
                }
            }
            tmpBase.m_Rect.y = tmpBase.m_Rect.height * -1.0f;
        }

        if (tmpBaseAchi != null)
        {
            if (CommonData.loadedLevelName == "Fighting_01" || CommonData.loadedLevelName == "ZenFighting" || CommonData.loadedLevelName == string.Empty)
            {
                tmpBaseAchi.m_Rect.x = (Screen.width / 2 - (tmpBaseAchi.m_Rect.width / 2.0f * CUICommon.ScaleX)) / CUICommon.ScaleX;
            }
            else
            {
                if (CUICommon.Is960x640 || CUICommon.Is1136x640)
                {
                    tmpBaseAchi.m_Rect.x = (512.0f - tmpBaseAchi.m_Rect.width / 2.0f);
                }
                else
                {
                    tmpBaseAchi.m_Rect.x = ((512.0f - tmpBaseAchi.m_Rect.width / 2.0f) / CUICommon.ScaleX);
                }
            }
            tmpBaseAchi.m_Rect.y = tmpBaseAchi.m_Rect.height * -1.0f;
        }
    }

    CUIContentTable _GetCurUIContentTable()
    {
        // Picks the content table by language code: "TW" and "CN" get their own tables, and any
        // other code falls back to the default table.
        string tmpLang = MutiLanguage.GetCurLanguage();
        if (tmpLang == "TW")
            return CommonData.m_pUIContentTableTW;
        if (tmpLang == "CN")
            return CommonData.m_pUIContentTableCN;
        return CommonData.m_pUIContentTable;
    }

    void _UseCurrentLanguage(UILabel label)
    {
        // A missing or "arial" font is replaced by "Font/0_" plus the current font name. Any other
        // name keeps its '_'-separated parts but has its second part replaced, so "2_aa_Bold" with
        // current font name "bb" loads "Font/2_bb_Bold". A name without '_' is reloaded unchanged,
        // and if the resource is not found the label's font becomes null.
        if (label.m_CustomStyle.font == null || label.m_CustomStyle.font.name == "arial")
        {
            string tmpName = "0_" + MutiLanguage.GetCurFontName();
            label.m_CustomStyle.font = Resources.Load("Font/" + tmpName) as Font;
        }
        else
        {
            string[] fnArray = label.m_CustomStyle.font.name.Split(new char[] { '_' });
            string tmpName = string.Empty;

            if (fnArray.Length >= 2)
            {
                fnArray[1] = MutiLanguage.GetCurFontName();
            }
            // Rejoins the parts with '_' between them but not after the last one.
            for (int i = 0; i != fnArray.Length; ++i)
            {
                if (i != fnArray.Length - 1)
                {
                    tmpName = tmpName + fnArray[i] + "_";
                }
                else
                {
                    tmpName += fnArray[i];
                }
            }
            label.m_CustomStyle.font = Resources.Load("Font/" + tmpName) as Font;
        }
    }


    /// <summary>
    /// 演出空白更新.
    /// </summary>
    private void AnimateNoneUpdate()
    {
        // Runs for a single frame: it resets the shared counter and queues the push phase, so the
        // slide starts on the next Update with the content filled in here.
        m_iCurAnimateCon = 0;
        m_AnimateUpdate  = AnimatePushUpdate;

        UILabel labelName = null;
        UILabel labelComment = null;

        // 内容for每个种类
        if (m_PC != null)
        {
            // Priority is achievements, then completed quests, then level tips. Only index 0 of
            // the chosen list is shown, and it stays at the head until AnimatePopUpdate removes
            // it.
            if (m_PC.NewAchievementList.Count != 0)
            {
                // The queued item holds only an ID; name and icon come from the achievement table.
                // If no row matches, the labels stay untouched and m_DisplayType is not set here.
                AchievementTableEntry tmp = CommonData.m_pAchievementTable.FindEntryByID(m_PC.NewAchievementList[0].m_iID);

                if (tmp != null)
                {
                    UIBase tmpBase = UIBase.FindUIBaseInAllChilds(transform, "AchiBackend");

                    // 图标
                    UITexture tmpTexture = UIBase.FindUITextureInAllChilds(tmpBase.transform, "Icon");

                    if (tmpTexture != null)
                    {
                        tmpTexture.m_Texture = Resources.Load("AchievementIcon/" + tmp.m_strIconName) as Texture2D;
                    }

                    // 成就名称
                    labelName = UIBase.FindUILabelInAllChilds(tmpBase.transform, "Name");

                    if (labelName != null)
                    {
                        labelName.m_strCaption = tmp.m_strAchievementName;
                    }

                    // 备考
                    labelComment = UIBase.FindUILabelInAllChilds(tmpBase.transform, "Comment");

                    if (labelComment != null)
                    {
                        // The caption comes from entry 6001 of the current language's content
                        // table; indexing the dictionary throws KeyNotFoundException if that key
                        // is absent.
                        labelComment.m_strCaption = _GetCurUIContentTable().m_mapEntry[6001].m_Text;
                    }

                    m_DisplayType    = DisplayType.Achievement;
                }
            }
            else if (m_PC.NewCompletedQuestList.Count != 0)
            {
                UIBase tmpBase = UIBase.FindUIBaseInAllChilds(transform, "Backend");

                // 图标
                UITexture tmpTexture = UIBase.FindUITextureInAllChilds(tmpBase.transform, "Icon");

                if (tmpTexture != null)
                {
                    // Quests use one fixed icon from the AchievementIcon resources rather than a
                    // per-quest one.
                    tmpTexture.m_Texture = Resources.Load("AchievementIcon/k11_p06") as Texture2D;
                }

                // 任务完成
                labelName = UIBase.FindUILabelInAllChilds(tmpBase.transform, "Name");

                if (labelName != null)
                {
                    int quest = m_PC.NewCompletedQuestList[0].m_iQuestID;
                    QuestTableEntry table = CommonData.m_pQuestTable.FindEntryByID(quest);
                    // The quest name needs two lookups, first the quest row and then its text row.
                    // The second lookup is skipped when the first fails, and either failure only
                    // logs and leaves the label's current caption.
                    QuestTextTableEntry textTable = table != null ? CommonData.m_pQuestTextTable.FindEntryByID(table.m_iQuestTextID) : null;

                    if (table != null && textTable != null)
                    {
                        labelName.m_strCaption = textTable.m_strQuestName;
                    }
                    else
                    {
                        Debug.Log("ERROR:Can't get quest text ID_" + quest);
                    }

                    // Set only when the Name label exists, so the quest display type depends on
                    // that label being found.
                    m_DisplayType   = DisplayType.Quest;
                }

                // 备考
                labelComment = UIBase.FindUILabelInAllChilds(tmpBase.transform, "Comment");

                if (labelComment != null)
                {
                    labelComment.m_strCaption = _GetCurUIContentTable().m_mapEntry[6002].m_Text;
                }
            }
            else if (m_PC.NewLevelTipList.Count != 0)
            {
                UIBase tmpBase = UIBase.FindUIBaseInAllChilds(transform, "Backend");

                // 图标
                UITexture tmpTexture = UIBase.FindUITextureInAllChilds(tmpBase.transform, "Icon");

                if (tmpTexture != null)
                {
                    // Level tips carry icon, name and comment on the queued entry itself, so no
                    // table lookup is needed; the icon loads from the "Icon/Resources/" path.
                    tmpTexture.m_Texture = Resources.Load("Icon/Resources/" + m_PC.NewLevelTipList[0].m_strIconName) as Texture2D;
                }

                // 成就名称
                labelName = UIBase.FindUILabelInAllChilds(tmpBase.transform, "Name");

                if (labelName != null)
                {
                    labelName.m_strCaption = m_PC.NewLevelTipList[0].m_strTipName;
                }

                // 备考
                labelComment = UIBase.FindUILabelInAllChilds(tmpBase.transform, "Comment");

                if (labelComment != null)
                {
                    labelComment.m_strCaption = m_PC.NewLevelTipList[0].m_strComment;
                }

                m_DisplayType   = DisplayType.LevelTip;
            }

            // Fonts are switched only when both labels were found; if either is missing, both keep
            // their current fonts.
            if (labelName != null && labelComment != null) 
            {
                _UseCurrentLanguage(labelName);
                _UseCurrentLanguage(labelComment);
            }
        }
    }

    /// <summary>
    /// 滑入演出.
    /// </summary>
    private void AnimatePushUpdate()
    {
        // Frames 0 to 29 move the panel. On the frame where the counter reaches 30, nothing moves
        // and control passes to the keep phase with the counter reset.
        if (m_iCurAnimateCon >= m_iMaxPushAnimateCon)
        {
            m_iCurAnimateCon = 0;
            m_AnimateUpdate  = AnimateKeepUpdate;
            return;
        }

        UIBase tmpBase;

        // Only the panel for the current display type is made visible each frame, and the other is
        // hidden; achievements use "AchiBackend", while quests and level tips share "Backend".
        if (m_DisplayType == DisplayType.Achievement)
        {
            tmpBase = UIBase.FindUIBaseInAllChilds(transform, "AchiBackend");
            tmpBase.m_bVisible = true;

            UIBase tmpBase2 = UIBase.FindUIBaseInAllChilds(transform, "Backend");
            tmpBase2.m_bVisible = false;
        }
        else
        {
            tmpBase = UIBase.FindUIBaseInAllChilds(transform, "Backend");
            tmpBase.m_bVisible = true;

            UIBase tmpBase2 = UIBase.FindUIBaseInAllChilds(transform, "AchiBackend");
            tmpBase2.m_bVisible = false;
        }

        if (tmpBase != null)
        {
            // y climbs linearly from -height to one step short of 0: with height 90 and 30 frames,
            // frame 0 gives -90, frame 15 gives -45 and frame 29 gives -3. On 960x640 and 1136x640
            // the whole path is shifted by +64.
            tmpBase.m_Rect.y = tmpBase.m_Rect.height / m_iMaxPushAnimateCon * m_iCurAnimateCon - tmpBase.m_Rect.height;
            if(CUICommon.Is960x640 || CUICommon.Is1136x640)
                tmpBase.m_Rect.y += 64;
        }

        m_iCurAnimateCon++;
    }

    /// <summary>
    /// 表示維持演出.
    /// </summary>
    private void AnimateKeepUpdate()
    {
        // Holds the toast in place for 120 frames without touching its position.
        if (m_iCurAnimateCon >= m_iMaxKeepAnimateCon)
        {
            m_iCurAnimateCon = 0;
            m_AnimateUpdate  = AnimatePopUpdate;
            return;
        }

        m_iCurAnimateCon++;
    }

    /// <summary>
    /// たたむ演出.
    /// </summary>
    private void AnimatePopUpdate()
    {
        // After the last pop frame, the head of the list matching m_DisplayType is removed and
        // control returns to AnimateNoneUpdate, which loads the next queued item. The Count checks
        // keep RemoveAt from throwing on a list that is already empty.
        if (m_iCurAnimateCon >= m_iMaxPopAnimateCon)
        {
            if (m_PC != null)
            {
                switch (m_DisplayType)
                {
                    // 現成就項目を削除
                    case DisplayType.Achievement:
                        if (m_PC.NewAchievementList.Count != 0)
                        {
                            m_PC.NewAchievementList.RemoveAt(0);
                        }
                        break;
                    // 現在のタスク項目を削除
                    case DisplayType.Quest:
                        if (m_PC.NewCompletedQuestList.Count != 0)
                        {
                            m_PC.NewCompletedQuestList.RemoveAt(0);
                        }
                        break;
                    // 現在のレベルのお知らせを削除
                    case DisplayType.LevelTip:
                        if (m_PC.NewLevelTipList.Count != 0)
                        {
                            m_PC.NewLevelTipList.RemoveAt(0);
                        }
                        break;
                }
            }

            m_iCurAnimateCon = 0;
            m_AnimateUpdate  = AnimateNoneUpdate;
            return;
        }

        UIBase tmpBase;

        if (m_DisplayType == DisplayType.Achievement)
        {
            tmpBase = UIBase.FindUIBaseInAllChilds(transform, "AchiBackend");
            tmpBase.m_bVisible = true;

            UIBase tmpBase2 = UIBase.FindUIBaseInAllChilds(transform, "Backend");
            tmpBase2.m_bVisible = false;
        }
        else
        {
            tmpBase = UIBase.FindUIBaseInAllChilds(transform, "Backend");
            tmpBase.m_bVisible = true;

            UIBase tmpBase2 = UIBase.FindUIBaseInAllChilds(transform, "AchiBackend");
            tmpBase2.m_bVisible = false;
        }

        if (tmpBase != null)
        {
            // y falls from 0 by height / m_iMaxPushAnimateCon per frame: with height 90 and 30,
            // frame 10 gives -30 and frame 29 gives -87, plus 64 on the two fixed resolutions.
            tmpBase.m_Rect.y = tmpBase.m_Rect.height / m_iMaxPushAnimateCon * m_iCurAnimateCon * -1.0f;
            if(CUICommon.Is960x640 || CUICommon.Is1136x640)
                tmpBase.m_Rect.y += 64;
        }

        m_iCurAnimateCon++;
    }

    /// <summary>
    /// 始期化.
    /// </summary>
    private void Start()
    {
        // Positions both panels above the visible area before the first frame, then starts in the
        // load phase.
        _InitPos();

        m_AnimateUpdate = AnimateNoneUpdate;
    }

    /// <summary>
    /// 更新.
    /// </summary>
    // Update is called once per frame
    private void Update()
    {
        if (m_PC == null)
        {
            return;
        }

        // 所有列表为空
        if (m_PC.NewAchievementList.Count == 0 && m_PC.NewCompletedQuestList.Count == 0 &&
            m_PC.NewLevelTipList.Count == 0)
        {
            // While all three lists are empty the current phase is not advanced, so the counter
            // and delegate keep their values until a new item is queued.
            m_AnimateState = AnimateState.None;
            return;
        }

        // Runs exactly one step of the current phase per frame; a phase change takes effect on the
        // next frame.
        m_AnimateUpdate();
    }

    /// <summary>
    /// GUI更新.
    /// </summary>
    public void GUIDraw()
    {
        // Nothing in this class calls this method; its owner must call it so the panels under this
        // transform are drawn through UIBase.
        UIBase.ExplorUpdateUI(transform);
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
}
