using UnityEngine;
using System;

// Client of the game server. Each call posts to ServerURL + action name through DBCommon; the
// first param is always the player's id (the store log calls send the caller's uid instead).
public static class K1DBRequest
{
	// Base address of the game server (e.g. "http://127.0.0.1:8080/"); set by the host.
	public static string ServerURL = string.Empty;

	// Dirty at start: the server has not got this session's data yet.
	public static bool IsPlayerDataDirty = true;
	public static bool IsPvpDataDirty = true;
	public static bool IsHiredCountDirty = false;

	private static bool m_bLoggedInK1Server = false;

	public static bool IsLoggedInGameCenter
	{
		get { return IGameCenter.IsLoggedInGameCenter; }
	}

	public static bool IsLoggedInK1Server
	{
		get { return m_bLoggedInK1Server; }
	}

	// The account the save data belongs to; a device without sign-in uses the device id.
	private static string sPlayerID
	{
		get
		{
			string id = MPlayerPrefab.GetStringUnique("CurrentPlayer", string.Empty);
			if (id == string.Empty)
			{
				id = IGameCenter.sPlayerID;
			}
			return (id != string.Empty) ? id : SystemInfo.deviceUniqueIdentifier;
		}
	}

	private static string sPlayerName
	{
		get
		{
			string name = IGameCenter.sPlayerName;
			return (name != string.Empty) ? name : MPlayerPrefab.GetStringUnique("CurrentPlayerName", string.Empty);
		}
	}

	private static void _Request(string sAction, Action<DBResultSet> fnCallBack, params string[] sParams)
	{
		string sURL = (ServerURL.Length > 0 && !ServerURL.EndsWith("/")) ? ServerURL + "/" : ServerURL;
		DBCommon.Request(new DBRequest(sURL + sAction, sParams, fnCallBack));
	}

	// Columns: id, name, level, 8 equip ids (the player's m_iEquipID order).
	private static string[] _PlayerParams(string sName, CPlayer pc, int iExtra)
	{
		string[] p = new string[3 + pc.m_iEquipID.Length + iExtra];
		p[0] = sPlayerID;
		p[1] = sName;
		p[2] = pc.LV.ToString();
		for (int i = 0; i < pc.m_iEquipID.Length; ++i)
		{
			p[3 + i] = pc.m_iEquipID[i].ToString();
		}
		return p;
	}

	#region Account

	public static void Login()
	{
		_Request("Login", rs =>
		{
			m_bLoggedInK1Server = (rs.sError == null && rs.RowCount() > 0);
		}, sPlayerID, sPlayerName);
	}

	public static void UpdatePlayerData(CMainPlayer pc)
	{
		if (!IsPlayerDataDirty || pc == null)
		{
			return;
		}
		IsPlayerDataDirty = false;
		_Request("UpdatePlayerData", rs =>
		{
			if (rs.sError != null)
			{
				IsPlayerDataDirty = true;
			}
		}, _PlayerParams(sPlayerName, pc, 0));
	}

	public static void UpdateHireCount()
	{
		string sFriendID = CFriendEntry.GetHiredFriendID();
		if (!IsHiredCountDirty || sFriendID == string.Empty)
		{
			return;
		}
		IsHiredCountDirty = false;
		_Request("UpdateHireCount", null, sPlayerID, sFriendID);
	}

	public static void Test_GetAllPlayerID(Action<DBResultSet> fnCallBack)
	{
		_Request("Test_GetAllPlayerID", fnCallBack, sPlayerID);
	}

	// Rows: id, name, level, 8 equip ids, for each known id in the order asked.
	public static void LoadFriendList(string[] sFriendIDs, Action<DBResultSet> fnCallBack)
	{
		string[] p = new string[sFriendIDs.Length + 1];
		p[0] = sPlayerID;
		Array.Copy(sFriendIDs, 0, p, 1, sFriendIDs.Length);
		_Request("LoadFriendList", fnCallBack, p);
	}

	// Row: id, key list, content (the save's time).
	public static void BackupSaveData(string sID, string sKeyList, Action<DBResultSet> fnCallBack)
	{
		_Request("BackupSaveData", fnCallBack, sID, sKeyList, DateTime.Now.ToString());
	}

	public static void BackupLoadData(string sID, Action<DBResultSet> fnCallBack)
	{
		_Request("BackupLoadData", fnCallBack, sID);
	}

	#endregion

	#region Pvp

	// Row (CPvpEntry): id, name, level, 8 equip ids, onslaught, wave, kills, rank, free count, reward flag.
	public static void GetPvpPlayer(Action<DBResultSet> fnCallBack)
	{
		_Request("GetPvpPlayer", fnCallBack, sPlayerID);
	}

	// Result sets: daily list, all-time list, reward rows, summary row (tier, daily count, total
	// count, past kills, daily rank).
	public static void GetPvpList(Action<DBResultSet> fnCallBack)
	{
		_Request("GetPvpList", fnCallBack, sPlayerID);
	}

	public static void UpdatePvpPlayer(CMainPlayer pc)
	{
		if (!IsPvpDataDirty || pc == null)
		{
			return;
		}
		IsPvpDataDirty = false;
		string sName = MPlayerPrefab.GetString("PvP_Name", string.Empty);
		if (sName == string.Empty)
		{
			sName = MPlayerPrefab.GetString("MulPvP_Name", string.Empty);
		}
		string[] p = _PlayerParams(sName, pc, 3);
		p[p.Length - 3] = MPlayerPrefab.GetInt("Level_1_Onslaught", 1).ToString();
		p[p.Length - 2] = MPlayerPrefab.GetInt("Level_1_Wave", 1).ToString();
		p[p.Length - 1] = MPlayerPrefab.GetInt("Record_PvP_Kill", 0).ToString();
		_Request("UpdatePvpPlayer", rs =>
		{
			if (rs.sError != null)
			{
				IsPvpDataDirty = true;
			}
		}, p);
	}

	public static void UpdatePvpChallenge()
	{
		_Request("UpdatePvpChallenge", null, sPlayerID);
	}

	public static void UpdatePvpKillCount()
	{
		_Request("UpdatePvpKillCount", null, sPlayerID, MPlayerPrefab.GetInt("Record_PvP_Kill", 0).ToString());
	}

	// True when the server granted the reward (once a day).
	public static void ReceivePvpReward(Action<bool> fnCallBack)
	{
		_Request("ReceivePvpReward", rs =>
		{
			if (fnCallBack != null)
			{
				fnCallBack(rs.sError == null && rs.RowCount() > 0);
			}
		}, sPlayerID);
	}

	#endregion

	#region Server Data

	// Rows: message, url, json news.
	public static void BulletinRequest(Action<DBResultSet> fnCallBack)
	{
		_Request("BulletinRequest", fnCallBack, sPlayerID);
	}

	// Rows: store id, money type, cost (count for type 5), state, enable; then the serial number switch.
	public static void DownloadShopData(Action<DBResultSet> fnCallBack)
	{
		_Request("DownloadShopData", fnCallBack, sPlayerID);
	}

	// Rows as ServerActionChecker reads them (22 columns, server date and time at 14 and 15).
	public static void QueryServerAction(Action<DBResultSet> fnCallBack)
	{
		_Request("QueryServerAction", fnCallBack, sPlayerID);
	}

	// Row: use_cht, use_cmgc, use_wo.
	public static void CheckPaymentMethod(Action<DBResultSet> fnCallBack)
	{
		_Request("CheckPaymentMethod", fnCallBack, sPlayerID);
	}

	// Row: state (0 granted), type (1 silver, 3 diamond, 4 honor), count; no row for an unknown code.
	public static void RedeemPromoCode(string sCode, Action<DBResultSet> fnCallBack)
	{
		_Request("RedeemPromoCode", fnCallBack, sPlayerID, sCode);
	}

	public static void IapLogRecord(string sUID, string sStore, string sOrderID, string sPayload, string sStatus, Action<DBResultSet> fnCallBack)
	{
		_Request("IapLogRecord", fnCallBack, sUID, sStore, sOrderID, sPayload, sStatus);
	}

	public static void TWMIapLogRecord(string sUserID, string sUserSerial, string sProductID, string sRespCode, Action<DBResultSet> fnCallBack)
	{
		_Request("TWMIapLogRecord", fnCallBack, sUserID, sUserSerial, sProductID, sRespCode);
	}

	#endregion
}
