/*
 * Holds one PvP player record and converts it between a database row, the local player-prefs store
 * and JSON. Rows are read by a positional constructor. The local player's own record is filled
 * from prefs keys. Opponents are written to numbered prefs slots and cleared from them. JSON
 * carries only the ID, name, level and equipment IDs.
 */
using System;
using System.Collections.Generic;

public class CPvpEntry {
    public string m_sPlayerID = string.Empty;
    public string m_sName= string.Empty;
    public int m_iLevel= 1;

    public int listIndex;
    public int entryIndex;
    public int killCount;
    public int pastKillCount;
    public int rank;
    public int daily_rank;

    public int remainingFree;
    public bool gotReward;

    public int onslaught = 1;
    public int wave = 1;
    /// <summary>
    /// Eight equipment item IDs. Index 1 feeds the head icon, and the order matches
    /// SaveToPlayerPrefs: body, head, leg, shoulder, back, two weapons, horse.
    /// </summary>
    public int[] m_iEquipID= new int[8];

    private string m_sHeadTexture;

    /// <summary>
    /// Reads seventeen columns strictly by position: ID, name, level, eight equipment IDs,
    /// onslaught, wave, kill count, rank, remaining free count and reward flag. Reordering the
    /// query shifts every later field.
    /// </summary>
    public CPvpEntry(DBResultSet rs) {
        var idx = 0;
        m_sPlayerID = rs.GetField(idx).ToString();
        m_sName = rs.GetField(++idx).ToString();
        m_iLevel = rs.GetFieldInt(++idx);
        for(var i = 0; i < m_iEquipID.Length; ++i)
            m_iEquipID[i] = rs.GetFieldInt(++idx);
        onslaught = rs.GetFieldInt(++idx);
        wave = rs.GetFieldInt(++idx);
        killCount = rs.GetFieldInt(++idx);
        rank = rs.GetFieldInt(++idx);
        // Negative counts are clamped, so -2 becomes 0.
        remainingFree = Math.Max(rs.GetFieldInt(++idx), 0);
        gotReward = rs.GetFieldInt(++idx) > 0;
    }

    public string sHeadTexture {
        get {
            // The icon is cached only once resolved. While the item table is not ready or lacks
            // the head ID, the default is returned uncached, so a later call retries.
            if (m_sHeadTexture == null && CommonData.ReadyToUse && CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_iEquipID[1]))
                m_sHeadTexture = CommonData.m_pItemTable.m_mapEntry[m_iEquipID[1]].m_sIcon;
            return m_sHeadTexture == null ? "human_001_h" : m_sHeadTexture;
        }
    }

    public CPvpEntry(string sPlayerID) {
        m_sPlayerID = sPlayerID;
    }
    public CPvpEntry() {}

    public void LoadFormPlayerPrefs() {
        m_sName = MPlayerPrefab.GetString("MulPvP_Name", "Knight");
        m_iLevel = MPlayerPrefab.GetInt("PC_" + CCharacterAttr.m_AttrString[0]);
        // This if governs the whole loop, so equipment loads only when the PC_Name key exists;
        // otherwise the array keeps its current values.
        if (MPlayerPrefab.HasKey("PC_Name"))
        for (int i = 0; i != m_iEquipID.Length; ++i) {
            string sEquip = "PC_Equip" + i;
            m_iEquipID[i] = MPlayerPrefab.GetInt(sEquip);
        }
    }

    /// <summary>
    /// Reads only the ID in slot 5, giving an empty string when it is unset.
    /// </summary>
    public static string GetPvpEnemyID() {
        return MPlayerPrefab.GetString("PvpEnemy_ID_5", string.Empty);
    }

    /// <summary>
    /// Removes only the ID keys for slots 1 to 5; the name, level and equipment keys stay in prefs.
    /// </summary>
    public static void ResetPvpEnemyID() {
        for (int i = 1; i <= 5; i++) {
            MPlayerPrefab.DeleteKey("PvpEnemy_ID_" + i);
        }
        MPlayerPrefab.Save();
    }

    public void SaveToPlayerPrefs(int serial) {
        MPlayerPrefab.SetString(string.Format("PvpEnemy_ID_{0}", serial),       this.m_sPlayerID);
        MPlayerPrefab.SetString(string.Format("PvpEnemy_Name_{0}", serial),     this.m_sName);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Level_{0}", serial),       this.m_iLevel);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Body_{0}", serial),        this.m_iEquipID[0]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Head_{0}", serial),        this.m_iEquipID[1]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Leg_{0}", serial),         this.m_iEquipID[2]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Shoulder_{0}", serial),    this.m_iEquipID[3]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Back_{0}", serial),        this.m_iEquipID[4]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_WeaponA_{0}", serial),     this.m_iEquipID[5]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_WeaponB_{0}", serial),     this.m_iEquipID[6]);
        MPlayerPrefab.SetInt(string.Format("PvpEnemy_Horse_{0}", serial),       this.m_iEquipID[7]);

        MPlayerPrefab.Save();
    }

    /// <summary>
    /// Builds and returns a new entry from the same keys that ToJson writes, leaving this instance
    /// unchanged.
    /// </summary>
    public CPvpEntry FromJson(string json) {
        CPvpEntry playerInfo = new CPvpEntry();
        var j = CJsonValue.Parse(json);
        playerInfo.m_sName = j.Get("name").ToString();
        playerInfo.m_sPlayerID = j.Get("accountid").ToString();
        playerInfo.m_iLevel = Convert.ToInt32(j.Get("PC_" + CCharacterAttr.m_AttrString[0]));
        for (int i = 0; i != m_iEquipID.Length; ++i) {
            string sEquip = "PC_Equip" + i;
            playerInfo.m_iEquipID[i] = Convert.ToInt32(j.Get(sEquip));
        }
        return playerInfo;
    }

    public string ToJson() {
        var data = new Dictionary<string, object>();
        data.Add("accountid", m_sPlayerID);
        data.Add("name", m_sName);
        data.Add("PC_" + CCharacterAttr.m_AttrString[0], m_iLevel);
        for (int i = 0; i != m_iEquipID.Length; ++i) {
            string sEquip = "PC_Equip" + i;
            data.Add(sEquip, m_iEquipID[i]);
        }
        return MiniJSON.Json.Serialize(data);
    }
}
