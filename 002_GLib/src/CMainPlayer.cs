/*
 * Holds the local player character's persistent state and the actions that change it: currency,
 * experience, level, equipment slots, quick-use items, timed influences, friend bonuses and
 * achievement checks. LoadData restores everything from MPlayerPrefab keys, or builds a fresh
 * character through CreateNewData when no save exists. SaveData writes the same "PC_" keys back.
 * Equip and preview calls update m_iEquipID, rebuild the character or horse model through
 * base-class helpers, and let _CheckSuitMode switch suit mode on or off. Most state-changing calls
 * end in _CalculateAttr so derived stats follow the new state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CMainPlayer : CPlayer
{
    /// <summary>
    /// Set by ApplyFriendBonus: true only when the friend count was non-zero at the last call.
    /// </summary>
    private bool m_bFriendBonus = false;
    
    public bool HaveFriendBonus { get { return m_bFriendBonus; } }

    /// <summary>
    /// Part ID that protector items use for mounts; equip and preview send these to
    /// _CombinHorseModel and skip the suit-mode check for them.
    /// </summary>
    private const int RIDE_ITEM_PART = 5;

    /// <summary>
    /// True only after Start has hooked CommandHandler, so OnDestroy unhooks only what it hooked.
    /// </summary>
    private bool isCommandHandlerRegistered;
    /// <summary>
    /// Toggled by the "invincible" console command; true while the Invincible coroutine is meant to
    /// be running.
    /// </summary>
    private bool invincible;

    /// <summary>
    /// Quick-use item IDs. A charge item's part ID is used directly as the index into this array.
    /// </summary>
    public int[] m_iEquipItem = new int[3]; // 0-Health / 1-AngerGauge / 2-KnightGauge

    /// <summary>
    /// Owned inventory. Equipped IDs are checked against it in CheckEquipedExist, and it is saved
    /// separately through its own SaveData.
    /// </summary>
    public CItemBag m_pItemBag = new CItemBag();
    /// <summary>
    /// This property and the two below expose lists held by m_AchievementCheck; they return those
    /// lists themselves, not copies made here.
    /// </summary>
    public System.Collections.Generic.List<AchievementTableEntry> NewAchievementList
    {
        get { return m_AchievementCheck.m_NewAchievementList; }
    }
    public System.Collections.Generic.List<QuestTableEntry> NewCompletedQuestList
    {
        get { return m_AchievementCheck.m_NewCompletedQuestList; }
    }
    public System.Collections.Generic.List<LevelTipTableEntry> NewLevelTipList
    {
        get { return m_AchievementCheck.m_NewLevelTipList; }
    }
    public void ClearAllAchievement()
    {
        m_AchievementCheck.ClearAllAchievement();
    }
    /// <summary>
    /// Receives every achievement check made in this class; its saved progress is loaded at the end
    /// of LoadData.
    /// </summary>
    public AchievementCheck m_AchievementCheck = new AchievementCheck();
    private int[] iLastWeaponItemID = new int[] { 20001, 20101 };
    public CMainPlayer()
    {

    }

    /// <summary>
    /// Console hook. Returns true when the command name is one of the cheat commands, so the
    /// console knows it was handled; anything else returns false. command[0] is read without a
    /// length check, so the caller must pass at least one token.
    /// </summary>
    private bool CommandHandler(string[] command)
    {
        var commandName = command[0].ToLower();
        if (commandName == "level" || commandName == "lv")
            Cheat(command, CHAR_ATTR.eLv, "Usage: level VALUE");
        else if (commandName == "silver" || commandName == "coin")
            Cheat(command, CHAR_ATTR.eSilver, "Usage: silver VALUE");
        else if (commandName == "money" || commandName == "gem")
            Cheat(command, CHAR_ATTR.eMoney, "Usage: gem VALUE");
        else if (commandName == "honor" || commandName == "fp")
            Cheat(command, CHAR_ATTR.eFriend, "Usage: honor VALUE");
        else if (commandName == "invincible" || commandName == "inv")
        {
            // Stopping any running copy first keeps at most one Invincible coroutine alive. The
            // assignment inside the if flips the flag and tests the new value, so the coroutine
            // starts only when turning on.
            StopCoroutine("Invincible");
            if (invincible = !invincible)
                StartCoroutine("Invincible");
            Debug.Log("Invincible: " + (invincible ? "On" : "Off"));
        }
        else
            return false;
        return true;
    }

    /// <summary>
    /// Runs once per frame until stopped. Each pass refills HP and the anger gauge, and the knight
    /// gauge in single mode, so damage taken during a frame is undone on the next one.
    /// </summary>
    private IEnumerator Invincible()
    {
        while (true)
        {
            this.m_Attr[(int)CHAR_ATTR.eHP] = MaxHP;
            // Writes the float gauge and its int attribute copy together so the two cannot drift
            // apart.
            this.m_Attr[(int)CHAR_ATTR.eAngreGauge] = (int)(this.m_fAngreGauge = (float)AngerGaugeMax);
            if (IsSingleMode)
                this.m_Attr[(int)CHAR_ATTR.eKnightGauge] = (int)(this.m_fKnightGauge = (float)KnightGaugeMax);
            yield return null;
        }
    }
    
    /// <summary>
    /// Needs exactly one argument. Convert.ToInt32 throws on text that is not a number or does not
    /// fit in an int; that happens before the assignment, so the attribute stays unchanged and only
    /// the exception message is logged.
    /// </summary>
    private void Cheat(string[] command, CHAR_ATTR attr, string usage)
    {
        if (command.Length == 2)
        {
            try
            {
                Debug.Log(attr + " = " + (m_Attr[(int)attr] = Convert.ToInt32(command[1])));
                _CalculateAttr();
                // Changing the level clears progress toward the next level and refills HP to the
                // MaxHP of the new level, which is why _CalculateAttr runs first.
                if ((int)attr == (int)CHAR_ATTR.eLv)// level
                {
                    this.m_lExp = 0;
                    SetHP(MaxHP);
                }
                // Console logging is muted around the save and the previous setting is put back
                // afterwards.
                bool logSilence = CommandLine.logSilence;
                CommandLine.logSilence = true;
                SaveData();
                CommandLine.logSilence = logSilence;
            }
            catch (Exception exception)
            {
                Debug.Log(exception.Message);
            }
        }
        else
            Debug.Log(usage);
    }

    void Start()
    {
        // Only the player character (role ID 0) registers console cheats.
        if (m_Attr[(int)CHAR_ATTR.eRoleID] == 0)
        {
            CommandLine.commandHandler += this.CommandHandler;
            isCommandHandlerRegistered = true;
        }
    }

    void OnDestroy()
    {
        if (isCommandHandlerRegistered)
            CommandLine.commandHandler -= this.CommandHandler;
        // Base-class cleanup runs first, then the inventory is emptied and pooled object
        // references held for this object are cleared.
        Release();
        m_pItemBag.Clear();
        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// 建立初始的角色數值
    /// </summary>
    public void CreateNewData()
    {
        // 建立物品
        CMiscEntry basicItem = CommonData.m_pMiscTable.m_mapEntry[11000];
        // Parameters 1–5 of misc entry 11000 are starting items, one of each.
        m_pItemBag.AddItem(basicItem.m_Params[1], 1);
        m_pItemBag.AddItem(basicItem.m_Params[2], 1);
        m_pItemBag.AddItem(basicItem.m_Params[3], 1);
        m_pItemBag.AddItem(basicItem.m_Params[4], 1);
        m_pItemBag.AddItem(basicItem.m_Params[5], 1);

        // 裝備物品
        CMiscEntry basicEquip = CommonData.m_pMiscTable.m_mapEntry[11001];
        // Parameters 1–8 of misc entry 11001 fill the eight equipment slots. The order does not
        // follow the slot order: param 6 is the mount, and params 7 and 8 are the two weapons.
        // CheckEquipedExist uses the same mapping.
        m_iEquipID[(int)EQUIP_PART.eHead]   = basicEquip.m_Params[1];
        m_iEquipID[(int)EQUIP_PART.eBody]   = basicEquip.m_Params[2];
        m_iEquipID[(int)EQUIP_PART.eHands]  = basicEquip.m_Params[3];
        m_iEquipID[(int)EQUIP_PART.eWaist]  = basicEquip.m_Params[4];
        m_iEquipID[(int)EQUIP_PART.eBack]   = basicEquip.m_Params[5];
        m_iEquipID[(int)EQUIP_PART.eWeapon] = basicEquip.m_Params[7];
        m_iEquipID[(int)EQUIP_PART.eSubWeapon] = basicEquip.m_Params[8];
        m_iEquipID[(int)EQUIP_PART.eRide]   = basicEquip.m_Params[6];

        m_iCurrentWeapon = m_iEquipID[(int)EQUIP_PART.eWeapon];

        // Every equipped ID greater than 0 is also put in the bag, so CheckEquipedExist will not
        // reset these defaults later.
        foreach (int id in m_iEquipID)
        {
            if (id > 0) m_pItemBag.AddItem(id, 1);
        }
        // Runs after the bag is filled, so the best potions can be chosen from items added above.
        m_iEquipItem[0] = m_pItemBag.GetBestHealthItem();
        m_iEquipItem[1] = m_pItemBag.GetBestAngryGaugeItem();
        m_iEquipItem[2] = m_pItemBag.GetBestKnightGaugeItem();

        // 初始物品
        for (int i = 1; i <= 10 * 2; i += 2)
        {
            int iItemID   = CommonData.m_pMiscTable.m_mapEntry[11002].m_Params[i];
            int iItemSize = CommonData.m_pMiscTable.m_mapEntry[11002].m_Params[i + 1];
            if (iItemID != 0)
                m_pItemBag.AddItem(iItemID, iItemSize);
            else
                break;
        }

        // 玩家角色初始數值
        m_Attr[(int)CHAR_ATTR.eLv] = 1;
        // Role ID 0 marks the player character; SaveData refuses to write for any other value, so
        // this must be set before the SaveData call below.
        m_Attr[(int)CHAR_ATTR.eRoleID] = 0;

        // Test profile switch: 1 gives large balances and level 80, 2 gives a small gem balance at
        // level 1, and any other value keeps the defaults.
        int iTestPC = MPlayerPrefab.GetInt("TestPCType", 0);
        if(iTestPC == 1)
        {
            m_Attr[(int)CHAR_ATTR.eSilver] = 100000000;
            m_Attr[(int)CHAR_ATTR.eGold] = 100000000;
            m_Attr[(int)CHAR_ATTR.eMoney] = 100000000;
            m_Attr[(int)CHAR_ATTR.eFriend] = 100000000;
            m_Attr[(int)CHAR_ATTR.eLv] = 80;
        }
        else if(iTestPC == 2)
        {
            m_Attr[(int)CHAR_ATTR.eSilver] = 0;
            m_Attr[(int)CHAR_ATTR.eGold] = 0;
            m_Attr[(int)CHAR_ATTR.eMoney] = 100000;
            m_Attr[(int)CHAR_ATTR.eFriend] = 0;
            m_Attr[(int)CHAR_ATTR.eLv] = 1;
        }

        SaveData();
        _CalculateAttr();
    }

    /// <summary>
    /// 載入角色數值
    /// </summary>
    public void LoadData()
    {
        // "PC_Name" is written by every successful SaveData, so its presence means a saved
        // character exists.
        if (MPlayerPrefab.HasKey("PC_Name"))
        {
            // 讀取角色數值
            for (int i = 0; i != (int)CHAR_ATTR.eMax; ++i)
            {
                // Each attribute is read by index under "PC_" plus its entry in m_AttrString, the
                // same key SaveData writes.
                string szKey = "PC_" + CCharacterAttr.m_AttrString[(int)i];
                this.m_Attr[i] = MPlayerPrefab.GetInt(szKey);
            }

            // Experience is stored as a string because it is a long. A missing or unparsable value
            // becomes 0.
            string strExp = MPlayerPrefab.GetString("PC_Exp", "0");
            if (!long.TryParse(strExp, out this.m_lExp))
                this.m_lExp = 0;

            for (int i = 0; i != m_iEquipID.Length; ++i)
            {
                string szKey = "PC_Equip" + i;
                m_iEquipID[i] = MPlayerPrefab.GetInt(szKey);
            }
            m_iCurrentWeapon = MPlayerPrefab.GetInt("PC_CurrentWeapon");

            for (int i = 0; i != m_iEquipItem.Length; ++i)
            {
                string szKey = "PC_EquipItem" + i;
                m_iEquipItem[i] = MPlayerPrefab.GetInt(szKey);
            }

            // The friend bonus is applied before _CalculateAttr below, so the bonus rates are part
            // of the first stat calculation.
            ApplyFriendBonus();
            
            m_pItemBag.LoadData();
        }
        else
        {
            CreateNewData();
        }

        // Runs on both paths. On the new-character path CreateNewData has already done this once,
        // so it repeats.
        _CalculateAttr();
        m_AchievementCheck.LoadAchievementFromPlayerPrefs();
        m_AchievementCheck.LoadCompletedQuestFromPlayerPrefs();
    }

    /// <summary>
    /// 儲存角色數值
    /// </summary>
    public void SaveData()
    {
        // Only the player character writes save data; any other role ID logs and returns without
        // writing.
        if (m_Attr[(int)CHAR_ATTR.eRoleID] != 0)
        {
            Debug.Log("SaveData(): Not PC");
            return;
        }

        // Marker key that LoadData checks to decide whether a saved character exists.
        MPlayerPrefab.SetString("PC_Name", "Player");
        for (int i = 0; i != (int)CHAR_ATTR.eMax; ++i)
        {
            string szKey = "PC_" + CCharacterAttr.m_AttrString[(int)i];
            MPlayerPrefab.SetInt(szKey, m_Attr[i]);
        }

        // Stored as a string to keep the full long value; LoadData parses it back.
        MPlayerPrefab.SetString("PC_Exp", this.m_lExp.ToString());

        for (int i = 0; i != m_iEquipID.Length; ++i)
        {
            string szKey = "PC_Equip" + i;
            MPlayerPrefab.SetInt(szKey, m_iEquipID[i]);
        }
        MPlayerPrefab.SetInt("PC_CurrentWeapon", m_iCurrentWeapon);

        for (int i = 0; i != m_iEquipItem.Length; ++i)
        {
            string szKey = "PC_EquipItem" + i;
            MPlayerPrefab.SetInt(szKey, m_iEquipItem[i]);
        }

        // Records whether the female suit is active under "RoleMode"; EquipItem writes the same
        // key when the head changes.
        if (IsFemaleSuit())
            MPlayerPrefab.SetInt("RoleMode", (int)ROLE_MODE.eFemaleSuit);
        else MPlayerPrefab.SetInt("RoleMode", (int)ROLE_MODE.eNormalSuit);
        
        m_pItemBag.SaveData();

        // Writes a subset of the keys already written above, so the values are the same.
        SaveExpMoneyData();

        // Called only after every key, including the bag's, has been set.
        MPlayerPrefab.Save();
    }

    /// <summary>
    /// 儲存經驗值、金錢變動狀況
    /// </summary>
    public void SaveExpMoneyData()
    {
        // Lv
        string szKey = "PC_" + CCharacterAttr.m_AttrString[(int)CHAR_ATTR.eLv];
        // Writes the level, the attributes from eSilver through eFriend, and experience. Unlike
        // SaveData it makes no MPlayerPrefab.Save call.
        MPlayerPrefab.SetInt(szKey, m_Attr[(int)CHAR_ATTR.eLv]);

        // Silver Gold Gem HP
        for (int i = (int)CHAR_ATTR.eSilver; i <= (int)CHAR_ATTR.eFriend; ++i)
        {
            szKey = "PC_" + CCharacterAttr.m_AttrString[i];
            MPlayerPrefab.SetInt(szKey, m_Attr[i]);
        }

        MPlayerPrefab.SetString("PC_Exp", this.m_lExp.ToString());
    }
    #region ItemBag

    /// <summary>
    /// 確認裝置佩帶清單是否正確
    /// </summary>
    public void CheckEquipedExist()
    {
        // Any slot holding an ID that is neither in the bag nor a female-suit weapon is reset to
        // its default from misc entry 11001, using the same parameter mapping as CreateNewData.
        // Slot indices without a case are left unchanged.
        for (int i = 0; i != (int)EQUIP_PART.eEquipMax; ++i)
        {
            if (m_pItemBag.HaveItem(m_iEquipID[i]) || _IsFemaleWeapon(m_iEquipID[i]))
                continue;
            switch (i)
            {
                case (int)EQUIP_PART.eHead:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[1];
                    break;
                    
                case (int)EQUIP_PART.eBody:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[2];
                    break;
                    
                case (int)EQUIP_PART.eHands:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[3];
                    break;
                    
                case (int)EQUIP_PART.eWaist:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[4];
                    break;

                case (int)EQUIP_PART.eBack:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[5];
                    break;
                    
                case (int)EQUIP_PART.eWeapon:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[7];
                    break;

                case (int)EQUIP_PART.eSubWeapon:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[8];
                    break;
                    
                case (int)EQUIP_PART.eRide:
                    m_iEquipID[i] = CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[6];
                    break;
            }
        }
    }

    /// <summary>
    /// Returns the first female-suit item found while enumerating the bag's items, or 0 when there
    /// is none.
    /// </summary>
    public int GetFemaleSuitItem()
    {
        foreach (ItemSets ps in m_pItemBag.m_mapItems.Values)
        {
            if (_IsFemaleSuitItem(ps.m_iItemID))
                return ps.m_iItemID;
        }

        return 0;
    }
    #endregion

    void Update()
    {
        // Each timed influence is advanced; finished ones are removed and stats are recalculated
        // once after the loop.
        if (m_vInfluenceManager.Count > 0)
        {
            bool bRecalc = false;
            for (int i = 0; i != m_vInfluenceManager.Count; ++i)
            {
                m_vInfluenceManager[i].Update(Time.deltaTime);
                if (m_vInfluenceManager[i].IsCompleted())
                {
                    bRecalc = true;
                    // 刪除
                    m_vInfluenceManager.RemoveAt(i);
                    // Stepping back after RemoveAt makes the next pass look at the element that
                    // moved into index i, so no influence is skipped.
                    --i;
                }
            }
            if (bRecalc)
            {
                _CalculateAttr();
            }
        }

        // The dodge cooldown counts up by frame time until it reaches DodgeCDMax; the last step
        // can overshoot the max by up to one frame's delta.
        if (DodgeCDCounter < DodgeCDMax)
        {
            DodgeCDCounter += Time.deltaTime;
        }
    }

    /// <summary>
    /// 套用效果
    /// </summary>
    public void ApplyInfluence(int influence_id)
    {
        InfluenceEntry infl = CommonData.m_pInfluenceTable.m_mapInfluences[influence_id];
        InfluenceUnit unit = new InfluenceUnit(infl, this);

        // The effect is applied at once. The unit is kept for per-frame updates in Update only if
        // it has not already completed.
        unit.DoEffect();
        if (!unit.IsCompleted())
            m_vInfluenceManager.Add(unit);
    }

    /// <summary>
    /// 好友獎勵 ver.2
    /// </summary>
    public void ApplyFriendBonus()
    {
        // A count of zero clears the flag and returns without touching m_FriendBonus.
        int iNumber = FriendPage.GetFreindCount();
        m_bFriendBonus = false;
        if (iNumber == 0)
            return;
        m_bFriendBonus = true;

        // Six tables, one per m_FriendBonus slot in this order: attack, defence, penetrate, HP,
        // anger, knight. A slot is written only when the count reaches the table's first
        // threshold, which also guarantees the i - 1 index in _GetFriendBonus is never -1.
        System.Collections.Generic.List<SFriendBonus> lifb = CommonData.m_pFriendBonusTable.m_pAtkRate.m_vBonusData;
        if(iNumber >= lifb[0].m_iNum)
            m_FriendBonus[0] = _GetFriendBonus(lifb, iNumber);
        lifb = CommonData.m_pFriendBonusTable.m_pDefRate.m_vBonusData;
        if (iNumber >= lifb[0].m_iNum)
            m_FriendBonus[1] = _GetFriendBonus(lifb, iNumber);
        lifb = CommonData.m_pFriendBonusTable.m_pPenetrateRate.m_vBonusData;
        if (iNumber >= lifb[0].m_iNum)
            m_FriendBonus[2] = _GetFriendBonus(lifb, iNumber);
        lifb = CommonData.m_pFriendBonusTable.m_pHPRate.m_vBonusData;
        if (iNumber >= lifb[0].m_iNum)
            m_FriendBonus[3] = _GetFriendBonus(lifb, iNumber);
        lifb = CommonData.m_pFriendBonusTable.m_pAngryRate.m_vBonusData;
        if (iNumber >= lifb[0].m_iNum)
            m_FriendBonus[4] = _GetFriendBonus(lifb, iNumber);
        lifb = CommonData.m_pFriendBonusTable.m_pKnightRate.m_vBonusData;
        if (iNumber >= lifb[0].m_iNum)
            m_FriendBonus[5] = _GetFriendBonus(lifb, iNumber);
    }

    /// <summary>
    /// Assumes thresholds ascend. It finds the first entry whose threshold exceeds the count and
    /// returns the rate one row before it; past the last threshold it returns the last rate.
    /// Example with thresholds 1, 5, 10 and rates 2, 4, 8: count 7 stops at index 2 and returns 4,
    /// and count 12 returns 8.
    /// </summary>
    private int _GetFriendBonus(System.Collections.Generic.List<SFriendBonus> lifb, int friend_nums)
    {
        for (int i = 0; i != lifb.Count; ++i)
        {
            if (friend_nums < lifb[i].m_iNum)
            {
                return lifb[i - 1].m_iRate;
            }
        }
        return lifb[lifb.Count - 1].m_iRate;
    }

    public bool HaveItem(int item_id)
    {
        return m_pItemBag.HaveItem(item_id);
    }

    /// <summary>
    /// Items not in the bag report 0 instead of being looked up.
    /// </summary>
    public int GetItemCount(int item_id)
    {
        if (!HaveItem(item_id))
            return 0;

        return m_pItemBag.GetItem(item_id).m_iCount;
    }

    /// <summary>
    /// 使用道具
    /// </summary>
    public bool UseItem(int item_id)
    {
        // Every rejection below returns false before anything is consumed.
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id)
            || GetItemCount(item_id) == 0)
            return false;

        ItemSets item = m_pItemBag.GetItem(item_id);

        // Only one-time items can be used this way.
        if (item.m_iItemType != (int)ITEM_TYPE.eOneTimeItem)
            return false;

        ItemTableEntry en = CommonData.m_pItemTable.m_mapEntry[item_id];

        // 套用道具效果
        if (!CommonData.m_pInfluenceTable.m_mapInfluences.ContainsKey(en.m_iInfluenceID))
            return false;
        // Item 10201 is usable only at 0 HP, and every other item only while HP is above 0.
        if (HP == 0 && item_id != 10201)
            return false;
        if (HP > 0 && item_id == 10201)
            return false;

        // An influence with the same ID that is still running blocks the use, so the same effect
        // cannot stack.
        InfluenceUnit unit = m_vInfluenceManager.Find(
            delegate(InfluenceUnit iu) { return iu.GetInfluenceID() == en.m_iInfluenceID; });
        if (unit != null)
            return false;

        ApplyInfluence(en.m_iInfluenceID);

        // One unit is removed only after the effect is applied, and only the bag is saved, not the
        // other character data.
        m_pItemBag.RemoveItem(item_id, 1);

        m_pItemBag.SaveData();
        return true;
    }

    /// <summary>
    /// 獲取目前背包內最佳生命藥水
    /// </summary>
    public int GetHadBestHealthItem()
    {
        return m_pItemBag.GetBestHealthItem();
    }

    public int GetEquipHealthItem()
    {
        return this.m_iEquipItem[0];
    }

    public int GetEquipAngryGaugeItem()
    {
        return this.m_iEquipItem[1];
    }

    public int GetEquipKnightGaugeItem()
    {
        return this.m_iEquipItem[2];
    }

    /// <summary>
    /// Checks only the three quick-use slots. An empty slot holds 0, so an item_id of 0 can also
    /// match.
    /// </summary>
    public bool IsEquippedItem(int item_id)
    {
        foreach (int id in m_iEquipItem)
        {
            if (item_id == id)
                return true;
        }
        return false;
    }
    #region Ride
    /// <summary>
    /// Last saved head, read under the "Role0_" prefix also used by the WeaponA/WeaponB restores
    /// below, with 30001 as the fallback.
    /// </summary>
    int iLastHeadItemID
    {
        get
        {
            return MPlayerPrefab.GetInt("Role0_Head", 30001);
        }
    }
    #endregion

    /// <summary>
    /// Runs before a non-mount protector is equipped or previewed. For a suit head it backs up or
    /// restores the weapon pair. For a non-suit item while suit mode is on, it leaves suit mode and
    /// reloads the normal look.
    /// </summary>
    protected void _CheckSuitMode(int iItemType, int iPartID, int iItemID, bool forceHead = false)
    {
        bool bSuitMode = false;
        // 確認此Item是否屬套裝成份 使用過渡判斷防刪表造成當機的問題
        if (this._IsSuitItem(iItemID)) bSuitMode = true;

        if (bSuitMode)
        {
            if (iPartID == (int)EQUIP_PART.eHead && _IsFemaleSuitItem(iItemID))
            {
                // Weapons are backed up only when they are not female-suit weapons, so putting on
                // a suit head twice cannot overwrite the backup with suit weapons.
                if (!_IsFemaleWeapon(m_iEquipID[(int)EQUIP_PART.eWeapon]))
                    MPlayerPrefab.SaveRoleItem("WeaponA", m_iEquipID[(int)EQUIP_PART.eWeapon]);  // 當目前兩手武器不為女性套裝時 儲存目前兩手武器為備份

                if (!_IsFemaleWeapon(m_iEquipID[(int)EQUIP_PART.eSubWeapon]))
                    MPlayerPrefab.SaveRoleItem("WeaponB", m_iEquipID[(int)EQUIP_PART.eSubWeapon]);  // 當目前兩手武器不為女性套裝時 儲存目前兩手武器為備份
            }
            else if (iPartID == (int)EQUIP_PART.eHead && !_IsFemaleSuitItem(iItemID))
            {
                // A non-female suit head swaps any female-suit weapon back to the saved backup, or
                // to the misc entry 11001 default when no backup exists.
                if (_IsFemaleWeapon(m_iEquipID[(int)EQUIP_PART.eWeapon]))
                {
                    // 恢復備份 
                    m_iEquipID[(int)EQUIP_PART.eWeapon] = MPlayerPrefab.GetInt("Role0_WeaponA", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[7]);
                }
                if (_IsFemaleWeapon(m_iEquipID[(int)EQUIP_PART.eSubWeapon]))
                {
                    // 恢復備份 
                    m_iEquipID[(int)EQUIP_PART.eSubWeapon] = MPlayerPrefab.GetInt("Role0_WeaponB", CommonData.m_pMiscTable.m_mapEntry[11001].m_Params[8]);
                }
                // 當前武器有變動 重置 eWeapon in Equip 狀態.
                m_iCurrentWeapon = m_iEquipID[(int)EQUIP_PART.eWeapon];
            }
        }
        else
        {
            // 目前狀態為 女性套裝 但不是衣服時 將切回原本的造型幾只有衣服需要變動
            if (IsSuitMode())
            {
                // Suit mode stays on only in one case: the female suit is active and the item is a
                // protector for the back slot. Anything else leaves suit mode.
                if ((!IsFemaleSuit()) || (iItemType != (int)EQUIP_TYPE.eProtector) || (iPartID != (int)EQUIP_PART.eBack))
                {
                    this._EnableSuitMode(false);
                    this._EnableFemaleSuit(false);

                    // forceHead uses the last non-suit head that EquipItem recorded under
                    // "LastHead". Both callers in this class pass true.
                    m_iEquipID[(int)EQUIP_PART.eHead] = forceHead ? MPlayerPrefab.GetInt("LastHead", 30001) : this.iLastHeadItemID;  // 蓋掉原本穿 女性套裝的 頭  改穿上一件衣服的頭

                    // 讀取正確
                    _LoadPart((int)EQUIP_PART.eHead, m_iEquipID[(int)EQUIP_PART.eHead], false);
                    _LoadPart((int)EQUIP_PART.eBody, m_iEquipID[(int)EQUIP_PART.eBody], false);
                    _LoadPart((int)EQUIP_PART.eHands, m_iEquipID[(int)EQUIP_PART.eHands], false);
                    _LoadPart((int)EQUIP_PART.eWaist, m_iEquipID[(int)EQUIP_PART.eWaist], false);
                    _LoadPart((int)EQUIP_PART.eBack, m_iEquipID[(int)EQUIP_PART.eBack], false);
                    // The weapons reload with true and the armor parts with false, so the two
                    // groups are loaded differently.
                    _LoadPart((int)EQUIP_PART.eWeapon, m_iEquipID[(int)EQUIP_PART.eWeapon], true);
                    _LoadPart((int)EQUIP_PART.eSubWeapon, m_iEquipID[(int)EQUIP_PART.eSubWeapon], true);
                }
            }
        }
    }
    /// <summary>
    /// 預覽裝備道具
    /// </summary>
    public void PreviewItem(ItemTableEntry pItem)
    {
        // Rebuilds the model to show the item. It does not write the item into m_iEquipID, but
        // _CheckSuitMode can still change the saved head, weapons and current weapon.
        if (pItem == null)
            return;

        if (pItem.m_iType == (int)EQUIP_TYPE.eWeapon)
        {
            // The preview goes into whichever hand slot currently holds the active weapon.
            if (m_iCurrentWeapon == m_iEquipID[(int)EQUIP_PART.eWeapon])
                this._LoadPart((int)EQUIP_PART.eWeapon, pItem.m_iID, false);    // 當前裝備右手武器
            else
                this._LoadPart((int)EQUIP_PART.eSubWeapon, pItem.m_iID, false); // 當前裝備左手武器

            this._EquipWeapon(pItem.m_iID, false);
        }
        else if (pItem.m_iType == (int)EQUIP_TYPE.eProtector)
        {
            if (pItem.m_iPartID != RIDE_ITEM_PART)
            {
                _CheckSuitMode(pItem.m_iType, pItem.m_iPartID, pItem.m_iID, true);
            }

            switch (pItem.m_iPartID)
            {
                case (int)EQUIP_PART.eBack:
                    _LoadPart((int)EQUIP_PART.eBack, pItem.m_iID, false);
                    _CombineCharacterModel();
                    break;

                case (int)EQUIP_PART.eHead:
                    _LoadPart((int)EQUIP_PART.eHead, pItem.m_iID, false);

                    if (_IsFemaleSuitItem(pItem.m_iID))
                    {
                        this._EnableSuitMode(true);
                        this._EnableFemaleSuit(true);
                    }

                    _CombineCharacterModel();
                    break;
                case (int)EQUIP_PART.eBody:
                    _LoadPart((int)EQUIP_PART.eBody, pItem.m_iID, false);
                    _CombineCharacterModel();
                    break;
                case (int)EQUIP_PART.eHands:
                    _LoadPart((int)EQUIP_PART.eHands, pItem.m_iID, false);
                    _CombineCharacterModel();
                    break;

                case (int)EQUIP_PART.eWaist:
                    _LoadPart((int)EQUIP_PART.eWaist, pItem.m_iID, false);
                    _CombineCharacterModel();

                    break;
                case RIDE_ITEM_PART:
                    _CombinHorseModel(pItem.m_iID);
                    break;
            }
        }

        // Frees assets that are no longer referenced after the part swaps above.
        Resources.UnloadUnusedAssets();

    }

    /// <summary>
    /// Unknown IDs are ignored without any message.
    /// </summary>
    public void EquipItem(int item_id)
    {
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
            this.EquipItem(CommonData.m_pItemTable.m_mapEntry[item_id]);
    }
    /// <summary>
    /// 裝備道具
    /// </summary>
    public void EquipItem(ItemTableEntry pItem)
    {
        if (pItem == null)
            return;

        CMiscEntry basicItem = CommonData.m_pMiscTable.m_mapEntry[11000];
        if (pItem.m_iType == (int)EQUIP_TYPE.eWeapon)
        {
            // Equipping the active weapon again only re-applies it.
            if (pItem.m_iID == m_iCurrentWeapon)
            {
                this._EquipWeapon(m_iCurrentWeapon, true);
                return;
            }

            // 雙手武器
            if (pItem.m_iID == this.GetSubWeapon())
            {
                if (m_iCurrentWeapon == m_iEquipID[(int)EQUIP_PART.eWeapon])
                {
                    m_iEquipID[(int)EQUIP_PART.eWeapon] = pItem.m_iID;
                    m_iEquipID[(int)EQUIP_PART.eSubWeapon] = this.m_iCurrentWeapon;
                }
                else
                {
                    m_iEquipID[(int)EQUIP_PART.eSubWeapon] = pItem.m_iID;
                    m_iEquipID[(int)EQUIP_PART.eWeapon] = this.m_iCurrentWeapon;
                }
            }
            else if (m_iCurrentWeapon == m_iEquipID[(int)EQUIP_PART.eWeapon])// 右手武器
                m_iEquipID[(int)EQUIP_PART.eWeapon] = pItem.m_iID;
            else m_iEquipID[(int)EQUIP_PART.eSubWeapon] = pItem.m_iID;

            // Both slots are written as the backup that _CheckSuitMode restores from.
            MPlayerPrefab.SaveRoleItem("WeaponA", m_iEquipID[(int)EQUIP_PART.eWeapon]);
            MPlayerPrefab.SaveRoleItem("WeaponB", m_iEquipID[(int)EQUIP_PART.eSubWeapon]);

            m_iCurrentWeapon = pItem.m_iID;
            this._EquipWeapon(m_iCurrentWeapon, true);
        }
        else if (pItem.m_iType == (int)EQUIP_TYPE.eProtector)
        {
            if (pItem.m_iPartID != RIDE_ITEM_PART)
            {
                _CheckSuitMode(pItem.m_iType, pItem.m_iPartID, pItem.m_iID, true);
            }

            if (pItem.m_iPartID == (int)EQUIP_PART.eHead)
            {
                m_iEquipID[(int)EQUIP_PART.eHead] = pItem.m_iID;
                _LoadPart((int)EQUIP_PART.eHead, pItem.m_iID, false);

                if(_IsFemaleSuitItem(pItem.m_iID))
                {
                    this._EnableSuitMode(true);
                    this._EnableFemaleSuit(true);
                }
                else
                    _EnableFemaleSuit(false);

                if (IsFemaleSuit())
                    MPlayerPrefab.SetInt("RoleMode", (int)ROLE_MODE.eFemaleSuit);
                else MPlayerPrefab.SetInt("RoleMode", (int)ROLE_MODE.eNormalSuit);

                // Only non-suit heads are recorded under "LastHead", so leaving suit mode returns
                // to a normal head.
                if (!_IsSuitItem(pItem.m_iID))
                    MPlayerPrefab.SetInt("LastHead", pItem.m_iID);
                
                MPlayerPrefab.SaveRoleItem("Head", pItem.m_iID);
                _CombineCharacterModel();
            }
            else if (pItem.m_iPartID == (int)EQUIP_PART.eBody)
            {
                m_iEquipID[(int)EQUIP_PART.eBody] = pItem.m_iID;
                _LoadPart((int)EQUIP_PART.eBody, pItem.m_iID, false);
                _CombineCharacterModel();
            }
            else if (pItem.m_iPartID == (int)EQUIP_PART.eHands)
            {
                m_iEquipID[(int)EQUIP_PART.eHands] = pItem.m_iID;
                _LoadPart((int)EQUIP_PART.eHands, pItem.m_iID, false);
                _CombineCharacterModel();
            }
            else if (pItem.m_iPartID == (int)EQUIP_PART.eWaist)
            {
                m_iEquipID[(int)EQUIP_PART.eWaist] = pItem.m_iID;
                _LoadPart((int)EQUIP_PART.eWaist, pItem.m_iID, false);
                _CombineCharacterModel();
            }
            else if (pItem.m_iPartID == (int)EQUIP_PART.eBack)
            {
                m_iEquipID[(int)EQUIP_PART.eBack] = pItem.m_iID;
                _LoadPart((int)EQUIP_PART.eBack, pItem.m_iID, false);
                _CombineCharacterModel();
                MPlayerPrefab.SaveRoleItem("Back", pItem.m_iID);
            }
            else if (pItem.m_iPartID == RIDE_ITEM_PART)
            {
                // Mount items use part ID RIDE_ITEM_PART but are stored in the eRide slot.
                m_iEquipID[(int)EQUIP_PART.eRide] = pItem.m_iID;
                _CombinHorseModel(pItem.m_iID);
                MPlayerPrefab.SaveRoleItem("Horse", pItem.m_iID);
            }
        }
        else if (pItem.m_iType == (int)EQUIP_TYPE.eChargeItem
            && pItem.m_iPartID < (int)EQUIP_CHARGE.eChargeMax)
        {
            // The charge item's part ID is used directly as the quick-use index; part IDs at or
            // above eChargeMax are ignored.
            m_iEquipItem[pItem.m_iPartID] = pItem.m_iID;
        }

        // Runs for every item type. Slot changes here are not saved through SaveData; that needs a
        // later SaveData call.
        _CalculateAttr();
    }
    /// <summary>
    /// Adds the item and then runs achievement checks on its bag entry. Type 1 counts weapons of
    /// the same part, and type 2 checks complete sets, back pieces (part 4) and mounts (part 5).
    /// Returns AddItem's result.
    /// </summary>
    public bool AddItemAndCheckAchievement(int itemID, int amount)
    {
        bool iRes = m_pItemBag.AddItem(itemID, amount);
        if (m_pItemBag.m_mapItems[itemID].m_iItemType == 1)
        {
            int iWeaponCount = m_pItemBag.GetWeaponCount(m_pItemBag.m_mapItems[itemID].m_iItemPart);
            switch (m_pItemBag.m_mapItems[itemID].m_iItemPart)
            {
                case 1:
                    m_AchievementCheck.CheckPlayerSwordAmount(iWeaponCount);
                    break;
                case 2:
                    m_AchievementCheck.CheckPlayerSpearAmount(iWeaponCount);
                    break;
                case 3:
                    m_AchievementCheck.CheckPlayerLanceAmount(iWeaponCount);
                    break;
            }

        }
        if (m_pItemBag.m_mapItems[itemID].m_iItemType == 2)
        {
            if(m_pItemBag.m_mapItems[itemID].m_iItemSet != 0 && m_pItemBag.HaveArmorSet(m_pItemBag.m_mapItems[itemID].m_iItemSet))
            {
                m_AchievementCheck.CheckPlayerSuit(m_pItemBag.m_mapItems[itemID].m_iItemSet);//check if suit quest completed
                // Params 1 and 2 of misc entry 10201 give an inclusive range of set IDs. Each
                // complete set in that range adds one to the count; for example, range 3–6 with
                // sets 3 and 5 complete gives 2.
                if (CommonData.m_pMiscTable.m_mapEntry.ContainsKey(10201))//has suit
                {
                    int MinSuitCount=CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[1];
                    int MaxSuitCount=CommonData.m_pMiscTable.m_mapEntry[10201].m_Params[2];
                    int suitCount = 0;
                    for (int i = MinSuitCount; i <= MaxSuitCount; i++)
                    {
                        if (m_pItemBag.HaveArmorSet(i))
                        {
                            suitCount=suitCount+1;
                        }
                    }
                    m_AchievementCheck.CheckPlayerSuitAmount(suitCount);
                }
            }
            if (m_pItemBag.m_mapItems[itemID].m_iItemPart == 4)
            {
                m_AchievementCheck.CheckPlayerBackSuit(itemID);
            }
            if (m_pItemBag.m_mapItems[itemID].m_iItemPart == 5)
            {
                int horsecount = m_pItemBag.GetHorseCount();
                m_AchievementCheck.CheckPlayerRideAmount(horsecount);
            }
        }
        
        return iRes;
    }
    /// <summary>
    /// Only money-type items are handled. The item's part selects the currency, and amount is added
    /// as given.
    /// </summary>
    public void BuyMoneyAndCheckAchievement(int itemID, int amount)
    {
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(itemID))
            return;

        ItemTableEntry item = CommonData.m_pItemTable.m_mapEntry[itemID];
        if (item.m_iType != (int)ITEM_TYPE.eMoney)
            return;
        if (item.m_iPartID == (int)ITEM_MONEY.ePart_Silver)
        {
            m_Attr[(int)CHAR_ATTR.eSilver] += amount;
            m_AchievementCheck.CheckPlayerSilverAmount(Silver);
        }
        else if (item.m_iPartID == (int)ITEM_MONEY.ePart_Gold)
        {
            m_Attr[(int)CHAR_ATTR.eGold] += amount;
            m_AchievementCheck.CheckPlayerSilverAmount(Gold);
        }
        else if (item.m_iPartID == (int)ITEM_MONEY.ePart_Diamond)
            m_Attr[(int)CHAR_ATTR.eMoney] += amount;
        else if (item.m_iPartID == (int)ITEM_MONEY.ePart_FriendPoint)
        {
            m_Attr[(int)CHAR_ATTR.eFriend] += amount;
            m_AchievementCheck.CheckPlayerFriendAmount(FriendPoint);
        }
    }

    /// <summary>
    /// 取獲銀幣
    /// </summary>
    public int Silver
    {
        get { return m_Attr[(int)CHAR_ATTR.eSilver]; }
    }

    /// <summary>
    /// 取得金幣
    /// </summary>
    public int Gold
    {
        get { return m_Attr[(int)CHAR_ATTR.eGold]; }
    }

    /// <summary>
    /// 取得鑽石
    /// </summary>
    public int Money
    {
        get { return m_Attr[(int)CHAR_ATTR.eMoney]; }
    }

    /// <summary>
    /// 取得名聲值
    /// </summary>
    public int FriendPoint
    {
        get { return m_Attr[(int)CHAR_ATTR.eFriend]; }
    }

    /// <summary>
    /// 增減銀幣
    /// </summary>
    public void AddGameMoney(int silver)
    {
        m_Attr[(int)CHAR_ATTR.eSilver] += silver;
        m_AchievementCheck.CheckPlayerSilverAmount(Silver);
    }

    /// <summary>
    /// 增減名聲值
    /// </summary>
    public void AddFriendPoint(int fp)
    {
        m_Attr[(int)CHAR_ATTR.eFriend] += fp;
        m_AchievementCheck.CheckPlayerFriendAmount(FriendPoint);
    }

    /// <summary>
    /// 增減鑽石
    /// </summary>
    public void AddDiamond(int diamond)
    {
        m_Attr[(int)CHAR_ATTR.eMoney] += diamond;
    }

    /// <summary>
    /// 消耗銀幣
    /// </summary>
    public bool ExpendSilver(int cost)
    {
        // Each Expend method deducts only when the balance covers the cost and returns whether it
        // did. Nothing is saved here.
        if (cost <= m_Attr[(int)CHAR_ATTR.eSilver])
        {
            m_Attr[(int)CHAR_ATTR.eSilver] -= cost;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 消耗金幣
    /// </summary>
    public bool ExpendGold(int cost)
    {
        if (cost <= m_Attr[(int)CHAR_ATTR.eGold])
        {
            m_Attr[(int)CHAR_ATTR.eGold] -= cost;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 消耗鑽石
    /// </summary>
    public bool ExpendMoney(int cost)
    {
        if (cost <= m_Attr[(int)CHAR_ATTR.eMoney])
        {
            m_Attr[(int)CHAR_ATTR.eMoney] -= cost;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 消耗名聲值
    /// </summary>
    public bool ExpendFrinedPoint(int cost)
    {
        if (cost <= m_Attr[(int)CHAR_ATTR.eFriend])
        {
            m_Attr[(int)CHAR_ATTR.eFriend] -= cost;
            return true;
        }
        return false;
    }

    /// <summary>
    /// 增減生命值
    /// </summary>
    public override void AddHP(int values)
    {
        // The result is clamped to 1..MaxHP, so this never drops HP to 0. Example: 30 HP with -50
        // gives 1.
        int iHP = m_Attr[(int)CHAR_ATTR.eHP] + values;
        iHP = Mathf.Clamp(iHP, 1, MaxHP);
        m_Attr[(int)CHAR_ATTR.eHP] = iHP;
        m_AchievementCheck.CheckPlayerHP(iHP);
    }

    /// <summary>
    /// 增減經驗值
    /// </summary>
    public override bool AddExp(int values)
    {
        // A negative requirement means no further level exists; then no experience is added and
        // false is returned.
        long iNextLv = GetLvUpExp();
        if (iNextLv < 0) return false;

        // 加成經驗值
        float fExpRate = 1.0f;
        // Positive experience rates from active influences add to a base of 1. Rates of 0.5 and
        // 0.2 give 1.7, so 100 experience becomes 170; the cast drops any fraction.
        foreach (InfluenceUnit unit in m_vInfluenceManager)
        {
            if(unit.GetExpRate() > 0)
            {
                fExpRate += unit.GetExpRate();
            }
        }

        // Add Exp
        bool bLvUp = false;
        m_lExp += (long) (values * fExpRate);

        // Check Lv Up
        while (m_lExp >= iNextLv)  // 當前經驗值超過升級需求
        {
            m_lExp -= iNextLv;      // 將經驗值減掉升級需求值

            ++m_Attr[(int)CHAR_ATTR.eLv];  // 等級加 1 級

            m_Attr[(int)CHAR_ATTR.eHP] = MaxHP;

            bLvUp = true;
            
            if (bLvUp)
            {
                m_AchievementCheck.CheckPlayerLevel(LV);
            }
            
            iNextLv = GetLvUpExp();
            // When the new level has no next requirement, leftover experience is dropped.
            if (iNextLv < 0)
            {
                m_lExp = 0;
                break;
            }
        }

        return bLvUp;
    }
}
