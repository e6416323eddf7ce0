/// <summary>
/// Builds a computer-controlled companion or PvP opponent on top of CPlayer by filling its
/// identity, level, fixed attribute caps and equipment from saved preference keys, from a JSON
/// string, or from a default misc-table row. Every loader ends with _CalculateAttr so derived
/// attributes match the new data, and the PvP and JSON loaders return this for chaining. Update
/// advances timed influences each frame and recalculates attributes once when any finish. InitAI
/// then hands control of the knight or PC model to AI components.
/// </summary>
public class CNPCPlayer : CPlayer
{
    public    string                            m_sFriendID;
    public    string                            m_sName;
    public    float                             m_fXpBonus;
    public    float                             m_fRidingBonus;
    /// <summary>
    /// Set only by InitAI, which forwards it to NPCAI.Init.
    /// </summary>
    private   int                               m_iAIID;

    public CNPCPlayer()
    {
    }
    /// <summary>
    /// Unity calls this on destruction; Release runs before this instance is passed to
    /// MRelease.ClearAllObjectPoint.
    /// </summary>
    private void OnDestroy()
    {
        Release();
        MRelease.ClearAllObjectPoint(this);
    }

    void Update()
    {
        if(m_vInfluenceManager.Count > 0)
        {
            bool flag = false;

            // After RemoveAt, i-- makes the next pass revisit the same index, which now holds the
            // following element. With Count 3 and index 1 finished, i drops to 0, then becomes 1
            // again, which is the old index 2. Because removal always steps i back, the != test
            // still ends the loop.
            for(int i = 0; i != m_vInfluenceManager.Count; ++i)
            {
                m_vInfluenceManager[i].Update(UnityEngine.Time.deltaTime);
                if(m_vInfluenceManager[i].IsCompleted())
                {
                    flag = true;
                    m_vInfluenceManager.RemoveAt(i);
                    i--;
                }
            }

            // Attributes are recalculated once after the loop, however many influences finished
            // this frame.
            if(flag)
                _CalculateAttr();
        }
    }

    public void LoadData()
    {
        // A missing or empty Friend_ID means no friend was saved, so default mercenary data is
        // used instead.
        if(MPlayerPrefab.GetString("Friend_ID", string.Empty).Length == 0)
            _CreateNewData();
        else
        {
            m_sFriendID    = MPlayerPrefab.GetString("Friend_ID");
            m_sName        = MPlayerPrefab.GetString("Friend_Name");
            m_fXpBonus     = MPlayerPrefab.GetFloat("Friend_XP_Bonus");
            m_fRidingBonus = MPlayerPrefab.GetFloat("Friend_Riding_Bonus");

            m_Attr[eAttrType.ATTR_LV]  = MPlayerPrefab.GetInt("Friend_Level", 1);
            // Job and the three caps are fixed here and are not read from the save.
            m_Attr[eAttrType.ATTR_JOB] = 1;

            m_Attr[eAttrType.ATTR_HP_MAX]   = 10000;
            m_Attr[eAttrType.ATTR_RAGE_MAX] = 10000;
            m_Attr[eAttrType.ATTR_LOB_MAX]  = 10000;

            // Each equipment key falls back to a parameter of this misc row when it is absent. The
            // back slot falls back to 0 instead.
            CMiscEntry csvEntry = CommonData.m_pMiscTable.m_mapEntry[0x2AF9];
            m_iEquipID[(int)eEquipType.EQUIP_HEAD]       = MPlayerPrefab.GetInt("Friend_Head", csvEntry.m_Params[1]);
            m_iEquipID[(int)eEquipType.EQUIP_BODY]       = MPlayerPrefab.GetInt("Friend_Body", csvEntry.m_Params[2]);
            m_iEquipID[(int)eEquipType.EQUIP_LEG]        = MPlayerPrefab.GetInt("Friend_Leg", csvEntry.m_Params[3]);
            m_iEquipID[(int)eEquipType.EQUIP_SHOULDER]   = MPlayerPrefab.GetInt("Friend_Shoulder", csvEntry.m_Params[4]);
            m_iEquipID[(int)eEquipType.EQUIP_HORSE]      = MPlayerPrefab.GetInt("Friend_Horse", csvEntry.m_Params[6]);
            m_iEquipID[(int)eEquipType.EQUIP_WEAPON_A]   = MPlayerPrefab.GetInt("Friend_WeaponA", csvEntry.m_Params[7]);
            m_iEquipID[(int)eEquipType.EQUIP_WEAPON_B]   = MPlayerPrefab.GetInt("Friend_WeaponB", csvEntry.m_Params[8]);
            m_iEquipID[(int)eEquipType.EQUIP_BACK]       = MPlayerPrefab.GetInt("Friend_Back", 0);
            // The current weapon starts as weapon A, and CheckEquipID runs only after every slot
            // is filled.
            m_iCurrentWeapon = m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_A ];
            CheckEquipID();
        }
        // Runs after both branches, so default and loaded data are both recalculated.
        _CalculateAttr();
    }

    /// <summary>
    /// serial selects which saved opponent to read, because every key is suffixed with it; serial 2
    /// reads "PvpEnemy_ID_2", "PvpEnemy_Level_2", and so on.
    /// </summary>
    public CNPCPlayer LoadPvpData(int serial)
    {
        // An empty stored ID falls back to the same default data that LoadData uses.
        if(string.Empty == MPlayerPrefab.GetString("PvpEnemy_ID_" + serial))
            _CreateNewData();
        else
        {
            m_sFriendID    = MPlayerPrefab.GetString("PvpEnemy_ID_" + serial);
            m_sName        = MPlayerPrefab.GetString("PvpEnemy_Name_" + serial);
                               
            m_Attr[eAttrType.ATTR_LV] = MPlayerPrefab.GetInt("PvpEnemy_Level_" + serial, 1);
                               
            CMiscEntry csvEntry = CommonData.m_pMiscTable.m_mapEntry[0x2AF9];
            m_iEquipID[ (int)eEquipType.EQUIP_HEAD]     = MPlayerPrefab.GetInt("PvpEnemy_Head_" + serial, csvEntry.m_Params[1]);
            m_iEquipID[ (int)eEquipType.EQUIP_BODY]     = MPlayerPrefab.GetInt("PvpEnemy_Body_" + serial, csvEntry.m_Params[2]);
            m_iEquipID[ (int)eEquipType.EQUIP_LEG]      = MPlayerPrefab.GetInt("PvpEnemy_Leg_" + serial, csvEntry.m_Params[3]);
            m_iEquipID[ (int)eEquipType.EQUIP_SHOULDER] = MPlayerPrefab.GetInt("PvpEnemy_Shoulder_" + serial, csvEntry.m_Params[4]);
            m_iEquipID[ (int)eEquipType.EQUIP_HORSE]    = MPlayerPrefab.GetInt("PvpEnemy_Horse_" + serial, csvEntry.m_Params[6]);
            m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_A] = MPlayerPrefab.GetInt("PvpEnemy_WeaponA_" + serial, csvEntry.m_Params[7]);
            m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_B] = MPlayerPrefab.GetInt("PvpEnemy_WeaponB_" + serial, csvEntry.m_Params[8]);
            m_iEquipID[ (int)eEquipType.EQUIP_BACK]     = MPlayerPrefab.GetInt("PvpEnemy_Back_" + serial, 0);
            m_iCurrentWeapon = m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_A ];
            CheckEquipID();
        }

        // This runs after either branch, so every PvP opponent gets job 4 and these caps,
        // overwriting the 1 and 10000 values that _CreateNewData sets.
        m_Attr[eAttrType.ATTR_JOB] = 4;
        m_Attr[eAttrType.ATTR_HP_MAX]   = 12000;
        m_Attr[eAttrType.ATTR_RAGE_MAX] = 11000;
        m_Attr[eAttrType.ATTR_LOB_MAX]  = 12000;
        
        _CalculateAttr();
        return this;
    }
    /// <summary>
    /// Name and ID always come from the serial 0 PvP keys, while the rest comes from the JSON
    /// string through FromJson.
    /// </summary>
    public CNPCPlayer ParseDataFromJson(string charAttrJson)
    {
        int iSerail = 0;
        m_sFriendID = MPlayerPrefab.GetString("PvpEnemy_ID_" + iSerail);
        m_sName     = MPlayerPrefab.GetString("PvpEnemy_Name_" + iSerail);
        FromJson(charAttrJson);
        CheckEquipID();

        // These assignments come after FromJson, so they override any job or caps carried in the
        // JSON.
        m_Attr[eAttrType.ATTR_JOB]      = 5;
        m_Attr[eAttrType.ATTR_HP_MAX]   = 10000;
        m_Attr[eAttrType.ATTR_RAGE_MAX] = 10000;
        m_Attr[eAttrType.ATTR_LOB_MAX]  = 10000;

        _CalculateAttr();
        return this;
    }

    /// <summary>
    /// Unlike the loaders, this takes the back slot from the table row and does not call
    /// _CalculateAttr; each caller does that afterwards.
    /// </summary>
    void _CreateNewData()
    {
        m_sFriendID    = "mercenary";
        m_sName        = "mercenary";
        m_fXpBonus     = 0;
        m_fRidingBonus = 0;

        m_Attr[eAttrType.ATTR_LV]       = 1;
        m_Attr[eAttrType.ATTR_JOB]      = 1;
        m_Attr[eAttrType.ATTR_HP_MAX]   = 10000;
        m_Attr[eAttrType.ATTR_RAGE_MAX] = 10000;
        m_Attr[eAttrType.ATTR_LOB_MAX]  = 10000;

        // Row 11001 as everywhere: back param 5, horse 6, weapons 7 and 8; the init row is read but
        // not used.
        CMiscEntry csvDefaultEntry      = CommonData.m_pMiscTable.m_mapEntry[0x2AF9];
        CMiscEntry csvInitEntry         = CommonData.m_pMiscTable.m_mapEntry[0x2AF8];
        m_iEquipID[ (int)eEquipType.EQUIP_HEAD ]      = csvDefaultEntry.m_Params[1];
        m_iEquipID[ (int)eEquipType.EQUIP_BODY ]      = csvDefaultEntry.m_Params[2];
        m_iEquipID[ (int)eEquipType.EQUIP_LEG ]       = csvDefaultEntry.m_Params[3];
        m_iEquipID[ (int)eEquipType.EQUIP_SHOULDER ]  = csvDefaultEntry.m_Params[4];
        m_iEquipID[ (int)eEquipType.EQUIP_BACK ]      = csvDefaultEntry.m_Params[5];
        m_iEquipID[ (int)eEquipType.EQUIP_HORSE ]     = csvDefaultEntry.m_Params[6];
        m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_A ]  = csvDefaultEntry.m_Params[7];
        m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_B ]  = csvDefaultEntry.m_Params[8];
        m_iCurrentWeapon = m_iEquipID[ (int)eEquipType.EQUIP_WEAPON_A ];
    }

    /// <summary>
    /// Stores ai_id, disables the model's SuperCharController, and attaches WalkAround, an NPCAI
    /// initialised with the id, and a HUDTargetRadar.
    /// </summary>
    public void InitAI(int ai_id)
    {
        this.m_iAIID = ai_id;

        // IsKnightMode picks which model receives the components; both branches attach the same
        // set.
        if(IsKnightMode)
        {
            KnightModel.GetComponent<SuperCharController>().enabled = false;

            KnightModel.AddComponent<WalkAround>();
            KnightModel.AddComponent<NPCAI>();
            KnightModel.GetComponent<NPCAI>().Init(m_iAIID);
            KnightModel.AddComponent<HUDTargetRadar>();
            // Resources.Load returns null for a missing path, so the radar texture would then be
            // null.
            KnightModel.GetComponent<HUDTargetRadar>().radarTexture = (UnityEngine.Texture)UnityEngine.Resources.Load("ScenePageData/FightingHUD/ENG/K1_120110_29_8");
        }
        else
        {
            PCModel.GetComponent<SuperCharController>().enabled = false;

            PCModel.AddComponent<WalkAround>();
            NPCAI ai = PCModel.AddComponent<NPCAI>();
            ai.Init(m_iAIID);
            PCModel.AddComponent<HUDTargetRadar>();
            PCModel.GetComponent<HUDTargetRadar>().radarTexture = (UnityEngine.Texture)UnityEngine.Resources.Load("ScenePageData/FightingHUD/ENG/K1_120110_29_8");
        }
    }
}
