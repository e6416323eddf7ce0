/*
 * Keeps game save data in static in-memory dictionaries and persists them to Unity PlayerPrefs as
 * JSON strings. Per-account keys go to "<accountID>_KeyList" and shared keys to "Unique_KeyList".
 * Init must run first, and CheckInit guards this: it loads the shared list, resolves the current
 * account ID from the stored player ID, converts the older one-entry-per-key layout into key lists
 * once, and loads that account's list. Get and Set methods touch only memory; nothing reaches
 * PlayerPrefs until Save serializes both dictionary triples. Login and RestartGame switch accounts
 * when the platform player ID changes, and a nested store can hold a Rijndael-encrypted JSON
 * dictionary in a file.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public class MPlayerPrefab
{
	public MPlayerPrefab()
	{
	}
	
	/// <summary>
	/// Set at the start of Init, so repeated CheckInit calls do not reload the lists.
	/// </summary>
	private static bool m_bInit = false;
	
	public static void CheckInit()
	{
		if(!m_bInit)
		{
			Init();
		}
	}
		
	/// <summary>
	/// Order matters here. The unique list must be loaded before any account lookup, because the
	/// resolved account ID decides which "&lt;id&gt;_KeyList" LoadGame reads at the end. An empty
	/// stored player means none has been recorded yet, and account 0 is used.
	/// </summary>
	public static void Init()
	{
		m_bInit = true;
		LoadUniqueConfig(GetUniqueKeyList());
		_DumpAllKeyList();
		string cur_player = GetStringUnique("CurrentPlayer", string.Empty);
		string cur_player_name = GetStringUnique("CurrentPlayerName", string.Empty);
		if(cur_player != string.Empty)
		{
			// The stored player ID is itself a unique int key that maps to its account number; -1
			// means no mapping was saved.
			m_iCurAccountID = GetIntUnique(cur_player, -1);
			if(m_iCurAccountID == -1)
			{
				if(!HasKeyUnique("MaxAccountID"))
				{
					// Seeds the counter so the first newly allocated account gets ID 1, leaving 0
					// for the default account.
					SetIntUnique("MaxAccountID", 1);
				}
				// The unique int "2147483647" acts as a marker. Once set, a stored player with no
				// mapping gets a fresh account ID; its absence (default -1) binds it to account 0.
				bool was_working_offline = GetIntUnique("2147483647", -1) != -1;
				if(was_working_offline)
				{
					// Example: with MaxAccountID 3, this player gets account 3 and the counter
					// becomes 4. _CreateNewKeyKist then clears the in-memory keys and writes an
					// empty list for account 3.
					m_iCurAccountID = GetIntUnique("MaxAccountID");
					SetIntUnique("MaxAccountID", m_iCurAccountID + 1);
					SetStringUnique("CurrentPlayer", cur_player);
					SetStringUnique("CurrentPlayerName", cur_player_name);
					SetIntUnique(cur_player, m_iCurAccountID);
					_CreateNewKeyKist(m_iCurAccountID);
				}
				else
				{
					// Writing 0 under the marker means that any later Init meeting an unmapped
					// player takes the branch above instead.
					SetIntUnique("2147483647", 0);
					m_iCurAccountID = 0;
					SetStringUnique("CurrentPlayer", cur_player);
					SetStringUnique("CurrentPlayerName", cur_player_name);
					SetIntUnique(cur_player, m_iCurAccountID);
				}
			}
		}
		else
		{
			m_iCurAccountID = 0;
		}
		// Runs the conversion only once. The version key is written to disk with the unique list
		// on the next Save.
		if(!HasKeyUnique("KeyListVersion"))
		{
			_ConvertKeyList();
			SetIntUnique("KeyListVersion", 1);
		}
		LoadGame(GetKeyList());
	}
	
	/// <summary>
	/// Compares the platform player ID with the stored one. It returns early when either the ID or
	/// the name is null, leaving the current account unchanged.
	/// </summary>
	public static void Login()
	{
		Debug.Log("IGameCenter.sPlayerID = " + IGameCenter.sPlayerID);
		if( null == IGameCenter.sPlayerID || null == IGameCenter.sPlayerName)
			return;
		string cur_player = GetStringUnique("CurrentPlayer", string.Empty);
		string cur_player_name = GetStringUnique("CurrentPlayerName", string.Empty);
		if( IGameCenter.sPlayerID != cur_player)
		{
			// First login on this device: the current account, normally 0, is bound to this player
			// and MaxAccountID is set one past it. Example: account 0 gives a counter of 1.
			if(cur_player == string.Empty)
			{
				SetStringUnique("CurrentPlayer", IGameCenter.sPlayerID);
				SetStringUnique("CurrentPlayerName", IGameCenter.sPlayerName);	
				SetIntUnique(IGameCenter.sPlayerID, m_iCurAccountID);
				SetIntUnique("MaxAccountID", m_iCurAccountID + 1);
			}			
			else if(cur_player == "2147483647")
			{
				cur_player = IGameCenter.sPlayerID;
				// A stored player equal to the marker string is rebound in place to the real
				// player ID, keeping the same account number.
				SetIntUnique(IGameCenter.sPlayerID, m_iCurAccountID);
				SetStringUnique("CurrentPlayer", IGameCenter.sPlayerID);
			}
			else
			{
				// A different player than the stored one. Only a newly created PauseController is
				// paused here, and a dialog offers RestartGame as its confirm callback.
				GameObject controller = GameObject.Find("PauseController");
				if(!controller)
				{
					controller = new GameObject("PauseController");
					PauseController pc = controller.AddComponent<PauseController>();
					pc.PauseGame(true, true);
				}
				CUICheckDialog.Popup(CommonData.m_pUIContentTable.m_mapEntry[201000].m_Text, CommonData.m_pUIContentTable.m_mapEntry[201001].m_Text, 
									string.Empty, CommonData.m_pUIContentTable.m_mapEntry[201002].m_Text, RestartGame, null, 0.0f);
			}
		}
		else
		{
			// Same player: reloads its account number (default 0), then pushes achievements and
			// two leaderboard scores read from the current account's data.
			m_iCurAccountID = GetIntUnique(IGameCenter.sPlayerID, 0);
			AchievementCheck.UpdateAllAchievementToGameCenter();
			ServerInterface.ReportLeaderboardScore("AK101", GetInt("PC_Lv", 1));
			ServerInterface.ReportLeaderboardScore("AK102", GetInt("Record_Total_Kill", 0));
			SetStringUnique("CurrentPlayerName", IGameCenter.sPlayerName);
		}
	}
	
	/// <summary>
	/// Logs each account's raw key list from 0 to MaxAccountID-1. MaxAccountID defaults to 1, so
	/// account 0 is logged even when the counter is absent.
	/// </summary>
	private	static void _DumpAllKeyList()
	{
		for(int i = 0; i < GetIntUnique("MaxAccountID", 1); ++i)
		{
			string keylist = PlayerPrefs.GetString( i + "_KeyList" );
			Debug.Log("KeyList " + i.ToString() + " = " + keylist);
		}
	}
	
	/// <summary>
	/// Overwrites the current account's stored list with the given JSON, then runs the restart
	/// flow, which reloads that list when the player already has an account.
	/// </summary>
	public static void LoadGameFromiCloud(string keylist)
	{
		PlayerPrefs.SetString( m_iCurAccountID + "_KeyList", keylist );
		RestartGame(true);
	}
	
	/// <summary>
	/// Expects a JSON array of three objects in the order int, float, string, as Save writes them.
	/// Empty or unparseable input is logged and returns without touching any state. Otherwise quest
	/// assignments are cleared, the three dictionaries are refilled, and Save writes both lists
	/// back.
	/// </summary>
	public static void LoadGame(string keylist)
	{
		Debug.Log("LoadGame: m_iCurAccountID = " + m_iCurAccountID);
		Debug.Log("LoadGame: KeyList = " + keylist);
		if(keylist == null || keylist == string.Empty)
		{
			Debug.Log("[Error]LoadGame: keylist is null !!");
			return;
		}
		List<object> keys = MiniJSON.Json.Deserialize(keylist) as List<object>;
		if(keys == null || keys.Count == 0)
		{
			Debug.Log("[Error]LoadGame: keylist is null !!");
			return;
		}
		_ClearQuestFlags();
		m_vIntKeys.Clear();
		m_vFloatKeys.Clear();
		m_vStringKeys.Clear();
		{
		IDictionary<string, object> dict = (IDictionary<string, object>)keys[0];
		foreach(string key in dict.Keys)
		{
			// MiniJSON returns numbers as objects, so each value is parsed back from its text
			// form.
			int value = int.Parse(dict[key].ToString());
			SetInt(key, value);
		}
		}
		{
		IDictionary<string, object> dict = (IDictionary<string, object>)keys[1];
		foreach(string key in dict.Keys)
		{
			float value = float.Parse(dict[key].ToString());
			SetFloat(key, value);
		}
		}
		{
		IDictionary<string, object> dict = (IDictionary<string, object>)keys[2];
		foreach(string key in dict.Keys)
		{
			SetString(key, dict[key].ToString());
		}
		}
		Save();
	}
	
	/// <summary>
	/// Uses the same three-part layout as LoadGame but fills the unique dictionaries. It does not
	/// call Save, so the loaded values exist only in memory until a later Save.
	/// </summary>
	public static void LoadUniqueConfig(string unique_keylist)
	{
		if(unique_keylist == null || unique_keylist == string.Empty)
		{
			Debug.Log("[Error]LoadGame: Unique keylist is null !!");
			return;
		}
		List<object> keys = MiniJSON.Json.Deserialize(unique_keylist) as List<object>;
		if(keys == null || keys.Count == 0)
		{
			Debug.Log("[Error]LoadGame: Unique keylist is null !!");
			return;
		}
		m_vIntUniqueKeys.Clear();
		m_vFloatUniqueKeys.Clear();
		m_vStringUniqueKeys.Clear();
		{
		IDictionary<string, object> dict = (IDictionary<string, object>)keys[0];
		foreach(string key in dict.Keys)
		{
			int value = int.Parse(dict[key].ToString());
			SetIntUnique(key, value);
		}
		}
		{
		IDictionary<string, object> dict = (IDictionary<string, object>)keys[1];
		foreach(string key in dict.Keys)
		{
			float value = float.Parse(dict[key].ToString());
			SetFloatUnique(key, value);
		}
		}
		{
		IDictionary<string, object> dict = (IDictionary<string, object>)keys[2];
		foreach(string key in dict.Keys)
		{
			SetStringUnique(key, dict[key].ToString());
		}
		}
	}
	
	private static void _ClearQuestFlags()
	{
		AchievementCheck.ClearAssignedQuest();
	}
	
	/// <summary>
	/// Makes the platform player current. An unknown player gets the next account ID and an empty
	/// list, saved at once. For a known player, the PlayerPrefs entries "&lt;id&gt;_&lt;key&gt;"
	/// are deleted for every in-memory key, and then that player's own account list is loaded. In
	/// both cases the game is unpaused, the "FightingRecord" object is destroyed, and the
	/// "LogoPage" scene loads.
	/// </summary>
	public static void RestartGame(bool result)
	{
		SetStringUnique("CurrentPlayer", IGameCenter.sPlayerID);
		SetStringUnique("CurrentPlayerName", IGameCenter.sPlayerName);
		if(!HasKeyUnique(IGameCenter.sPlayerID))
		{
			// Example: MaxAccountID 2 gives account 2 and moves the counter to 3. An absent
			// counter reads as 0.
			m_iCurAccountID = GetIntUnique("MaxAccountID");
			SetIntUnique(IGameCenter.sPlayerID, m_iCurAccountID);
			SetIntUnique("MaxAccountID", m_iCurAccountID + 1);
			SetStringUnique("CurrentPlayer", IGameCenter.sPlayerID);
			SetStringUnique("CurrentPlayerName", IGameCenter.sPlayerName);
			_CreateNewKeyKist(m_iCurAccountID);
			Save();
		}
		else
		{
			// These deletions use the old account ID, because m_iCurAccountID is switched only
			// afterwards.
			foreach(string key in m_vIntKeys.Keys)
			{
				PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
			}
			foreach(string key in m_vFloatKeys.Keys)
			{
				PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
			}
			foreach(string key in m_vStringKeys.Keys)
			{
				PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
			}
			m_iCurAccountID = GetIntUnique(IGameCenter.sPlayerID);
			LoadGame(GetKeyList());
		}
		GameObject controller = GameObject.Find("PauseController");
		if(controller)
		{
			controller.GetComponent<PauseController>().PauseGame(false, true);
		}
		GameObject rec = GameObject.Find("FightingRecord");
		if(rec)
		{
			GameObject.Destroy(rec);
		}
		CommonData.LoadScene("LogoPage");
	}
	
	/// <summary>
	/// Returns the current account's raw JSON. PlayerPrefs yields an empty string when the entry is
	/// absent, which LoadGame treats as nothing to load.
	/// </summary>
	public static string GetKeyList()
	{
		Debug.Log("GetKeyList(): " + m_iCurAccountID + "_KeyList");
		return PlayerPrefs.GetString( m_iCurAccountID + "_KeyList" );
	}
	
	public static string GetUniqueKeyList()
	{
		return PlayerPrefs.GetString( "Unique_KeyList" );
	}
	
	/// <summary>
	/// Writes to memory only; Save must run for the change to persist.
	/// </summary>
	public static void SetInt( string key, int value )
	{
		if(m_vIntKeys.ContainsKey( key ))
		{
			m_vIntKeys[ key ] = value;	
		}
		else
		{
			m_vIntKeys.Add( key, value );
		}
	}
	
	public static void SetFloat( string key, float value )
	{
		if(m_vFloatKeys.ContainsKey( key ))
		{
			m_vFloatKeys[ key ] = value;
		}
		else
		{
			m_vFloatKeys.Add( key, value );
		}
	}
	
	public static void SetString( string key, string value )
	{
		if(m_vStringKeys.ContainsKey( key ))
		{
			m_vStringKeys[ key ] = value;
		}
		else
		{
			m_vStringKeys.Add( key, value );
		}
	}
	
	public static int GetInt( string key )
	{
		return GetInt(key, 0);
	}
	
	/// <summary>
	/// Returns defaultValue when the key is absent. A key held in the float or string dictionary is
	/// not found here.
	/// </summary>
	public static int GetInt( string key, int defaultValue )
	{
		if(m_vIntKeys.ContainsKey( key ))
		{
			return m_vIntKeys[ key ];	
		}
		return defaultValue;
	}
	
	public static float GetFloat( string key )
	{
		return GetFloat(key, 0.0f);
	}
	
	public static float GetFloat( string key, float defaultValue )
	{
		if(m_vFloatKeys.ContainsKey( key ))
		{
			return m_vFloatKeys[ key ];	
		}
		return defaultValue;
	}
	
	public static string GetString( string key )
	{
		return GetString(key, string.Empty);
	}
	
	public static string GetString( string key, string defaultValue )
	{
		if(m_vStringKeys.ContainsKey( key ))
		{
			return m_vStringKeys[ key ];	
		}
		return defaultValue;
	}
	
	/// <summary>
	/// True when the key is present in any of the three per-account dictionaries.
	/// </summary>
	public static bool HasKey( string key )
	{
		if(m_vIntKeys.ContainsKey(key) || m_vFloatKeys.ContainsKey(key) || m_vStringKeys.ContainsKey(key))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Removes both the older "&lt;id&gt;_&lt;key&gt;" PlayerPrefs entry and the in-memory value.
	/// The saved key list still holds the key until the next Save.
	/// </summary>
	public static void DeleteKey( string key )
	{
		PlayerPrefs.DeleteKey(m_iCurAccountID + "_" + key);
		m_vIntKeys.Remove(key);
		m_vFloatKeys.Remove(key);
		m_vStringKeys.Remove(key);
	}
	
	/// <summary>
	/// Wipes all PlayerPrefs and per-account memory and resets to account 0. The current player ID
	/// and name are carried over in the unique dictionary, and the other unique values also stay in
	/// memory to be written by the next Save.
	/// </summary>
	public static void DeleteAll()
	{
		string cur_player = GetStringUnique("CurrentPlayer", string.Empty);
		string cur_player_name = GetStringUnique("CurrentPlayerName", string.Empty);
		PlayerPrefs.DeleteAll();
		m_iCurAccountID = 0;
		m_vIntKeys.Clear();
		m_vFloatKeys.Clear();
		m_vStringKeys.Clear();
		SetStringUnique("CurrentPlayer", cur_player);
		SetStringUnique("CurrentPlayerName", cur_player_name);
	}
	
	/// <summary>
	/// Writes the current account's list under "&lt;id&gt;_KeyList" and the shared list under
	/// "Unique_KeyList", both as JSON arrays of [ints, floats, strings], then flushes PlayerPrefs
	/// to disk.
	/// </summary>
	public static void Save()
	{
		ArrayList array = new ArrayList();
		array.Add( m_vIntKeys );
		array.Add( m_vFloatKeys );
		array.Add( m_vStringKeys );
		string keylist = MiniJSON.Json.Serialize(array);
		PlayerPrefs.SetString( m_iCurAccountID + "_KeyList", keylist );
		
		array.Clear();
		array.Add( m_vIntUniqueKeys );
		array.Add( m_vFloatUniqueKeys );
		array.Add( m_vStringUniqueKeys );
		keylist = MiniJSON.Json.Serialize(array);
		PlayerPrefs.SetString( "Unique_KeyList", keylist );
		PlayerPrefs.Save();
		array.Clear(); array = null;
	}
	
	/// <summary>
	/// Clears per-account memory and all PlayerPrefs, then writes each unique value back as its own
	/// PlayerPrefs entry before flushing and returning to "LogoPage".
	/// </summary>
	public static void ResetCurrentCharacter()
	{
		m_vIntKeys.Clear();
		m_vFloatKeys.Clear();
		m_vStringKeys.Clear();
		PlayerPrefs.DeleteAll();
		foreach(KeyValuePair<string, int> P in m_vIntUniqueKeys)
		{
			PlayerPrefs.SetInt(P.Key, P.Value);
		}
		foreach(KeyValuePair<string, float> P in m_vFloatUniqueKeys)
		{
			PlayerPrefs.SetFloat(P.Key, P.Value);
		}
		foreach(KeyValuePair<string, string> P in m_vStringUniqueKeys)
		{
			PlayerPrefs.SetString(P.Key, P.Value);
		}
		PlayerPrefs.Save();
		CommonData.LoadScene("LogoPage");
	}
	
	/// <summary>
	/// Selects which "&lt;id&gt;_KeyList" and "&lt;id&gt;_&lt;key&gt;" entries are read and
	/// written.
	/// </summary>
	private static int m_iCurAccountID = 0;
	private static Dictionary<string, int> m_vIntKeys = new Dictionary<string, int>();
	private static Dictionary<string, float> m_vFloatKeys = new Dictionary<string, float>();
	private static Dictionary<string, string> m_vStringKeys = new Dictionary<string, string>();
	
	//uniqued key list
	private static Dictionary<string, int> m_vIntUniqueKeys = new Dictionary<string, int>();
	/// <summary>
	/// Together with the int dictionary above, these are shared across accounts. They hold the
	/// current player and name, MaxAccountID, KeyListVersion and each player ID's account number.
	/// </summary>
	private static Dictionary<string, float> m_vFloatUniqueKeys = new Dictionary<string, float>();
	private static Dictionary<string, string> m_vStringUniqueKeys = new Dictionary<string, string>();
	
	/// <summary>
	/// Like SetInt, but for the shared dictionaries, which Save persists under "Unique_KeyList".
	/// </summary>
	public static void SetIntUnique( string key, int value )
	{
		if(m_vIntUniqueKeys.ContainsKey( key ))
		{
			m_vIntUniqueKeys[ key ] = value;	
		}
		else
		{
			m_vIntUniqueKeys.Add( key, value );
		}
	}
	
	public static void SetFloatUnique( string key, float value )
	{
		if(m_vFloatUniqueKeys.ContainsKey( key ))
		{
			m_vFloatUniqueKeys[ key ] = value;
		}
		else
		{
			m_vFloatUniqueKeys.Add( key, value );
		}
	}
	
	public static void SetStringUnique( string key, string value )
	{
		if(m_vStringUniqueKeys.ContainsKey( key ))
		{
			m_vStringUniqueKeys[ key ] = value;
		}
		else
		{
			m_vStringUniqueKeys.Add( key, value );
		}
	}
	
	public static int GetIntUnique( string key )
	{
		return GetIntUnique(key, 0);
	}
	
	public static int GetIntUnique( string key, int defaultValue)
	{
		if(m_vIntUniqueKeys.ContainsKey( key ))
		{
			return m_vIntUniqueKeys[ key ];	
		}
		return defaultValue;
	}
	
	public static float GetFloatUnique( string key )
	{
		return GetFloatUnique(key, 0.0f);
	}
	
	public static float GetFloatUnique( string key, float defaultValue)
	{
		if(m_vFloatUniqueKeys.ContainsKey( key ))
		{
			return m_vFloatUniqueKeys[ key ];	
		}
		return defaultValue;
	}
	
	public static string GetStringUnique( string key )
	{
		return GetStringUnique(key, string.Empty);
	}
	
	public static string GetStringUnique( string key, string defaultValue)
	{
		if(m_vStringUniqueKeys.ContainsKey( key ))
		{
			return m_vStringUniqueKeys[ key ];	
		}
		return defaultValue;
	}
	
	public static bool HasKeyUnique( string key )
	{
		if(m_vIntUniqueKeys.ContainsKey(key) || m_vFloatUniqueKeys.ContainsKey(key) || m_vStringUniqueKeys.ContainsKey(key))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Starts an account with empty memory and an empty stored list, so a LoadGame on that list
	/// returns early.
	/// </summary>
	private static void _CreateNewKeyKist(int account_id)
	{
		m_vIntKeys.Clear();
		m_vFloatKeys.Clear();
		m_vStringKeys.Clear();
		PlayerPrefs.SetString( account_id + "_KeyList", string.Empty );
	}
	
	/// <summary>
	/// Migrates the older layout, where each value was its own PlayerPrefs entry
	/// "&lt;account&gt;_&lt;key&gt;", into one JSON key list per account. The account count comes
	/// from the raw PlayerPrefs "MaxAccountID", or 1 if absent. For each account it clears the
	/// per-account dictionaries, copies every listed key that exists, and stores the result, so the
	/// dictionaries end holding the last converted account's values.
	/// </summary>
	private static void _ConvertKeyList()
	{
		int count = 1;
		if(PlayerPrefs.HasKey("MaxAccountID"))
		{
			count = PlayerPrefs.GetInt("MaxAccountID");
		}
		// Example: a stored MaxAccountID of 3 converts accounts 0, 1 and 2.
		for(int i = 0; i != count; ++i)
		{
			m_vIntKeys.Clear();
			m_vFloatKeys.Clear();
			m_vStringKeys.Clear();
			_AddKey(i, "PC_Name", ValueType.STRING);
			_AddKey(i, "PvP_UID", ValueType.STRING);
			_AddKey(i, "PvP_Name", ValueType.STRING);
			// Attribute names come from CCharacterAttr.m_AttrString indices 0 to 15, skipping
			// index 3.
			for(int n = 0; n != 16; ++n)
			{
				if(n == 3)
					continue;
				_AddKey(i, "PC_" + CCharacterAttr.m_AttrString[n], ValueType.INT);
			}
			_AddKey(i, "PC_Exp", ValueType.STRING);
			for(int n = 0; n != 8; ++n)
			{
				_AddKey(i, "PC_Equip" + n, ValueType.INT);
			}
			_AddKey(i, "PC_CurrentWeapon", ValueType.INT);
			for(int n = 0; n != 3; ++n)
			{
				_AddKey(i, "PC_EquipItem" + n, ValueType.INT);
			}
			// Item and achievement keys are built from the current table IDs, so only entries
			// present in those tables are migrated.
			foreach(ItemTableEntry entry in CommonData.m_pItemTable.m_mapEntry.Values)
			{
				_AddKey(i, "Item_" + entry.m_iID, ValueType.INT);
			}
			foreach(AchievementTableEntry entry in CommonData.m_pAchievementTable.m_mapEntry.Values)
			{
				_AddKey(i, "Achievement" + entry.m_iID, ValueType.INT);
			}
			_AddKey(i, "Level_1_Onslaught", ValueType.INT);
			_AddKey(i, "Level_1_Wave", ValueType.INT);
			_AddKey(i, "Selected_Level", ValueType.INT);
			_AddKey(i, "Selected_Onslaught", ValueType.INT);
			_AddKey(i, "Selected_Wave", ValueType.INT);
			_AddKey(i, "Selected_Continue", ValueType.INT);
			_AddKey(i, "Continue_Level", ValueType.INT);
			_AddKey(i, "Continue_Onslaught", ValueType.INT);
			_AddKey(i, "Continue_Wave", ValueType.INT);
			_AddKey(i, "Language", ValueType.STRING);
			_AddKey(i, "Sound_Enabled", ValueType.INT);
			_AddKey(i, "Music_Enabled", ValueType.INT);
			//v1.0.2
			_AddKey(i, "NewIcon_0_v1_0_2", ValueType.INT);
			_AddKey(i, "NewIcon_1_v1_0_2", ValueType.INT);
			_AddKey(i, "NewIcon_2_v1_0_2", ValueType.INT);
			_AddKey(i, "GotRateReward", ValueType.INT);
			_AddKey(i, "GotUpdateVersionReward_" + ServerInterface.VersionForReward(), ValueType.INT);
			_AddKey(i, "GotSocialReward", ValueType.INT);
			// Six keys per o (t = 10, 20 … 60) for o from 1 to 10, which gives 60 keys from
			// "GotClearReward_1_1_10" to "GotClearReward_1_10_60".
			for(int o = 1; o < 11; ++o)
			{
				for(int t = 10; t <= 60; t += 10)
				{
					string key = "GotClearReward_1_" + o + "_" + t;
					_AddKey(i, key, ValueType.INT);
				}
			}
			_AddKey(i, "Friend_Count", ValueType.INT);
			// The friend fields are copied only when the account has a stored friend ID.
			if(PlayerPrefs.HasKey(i + "_Friend_ID"))
			{
				_AddKey(i, "Friend_ID", ValueType.STRING);
				_AddKey(i, "Friend_Name", ValueType.STRING);
				_AddKey(i, "Friend_Level", ValueType.INT);
				_AddKey(i, "Friend_XP_Bonus", ValueType.FLOAT);
				_AddKey(i, "Friend_Riding_Bonus", ValueType.FLOAT);
				_AddKey(i, "Friend_Body", ValueType.INT);
				_AddKey(i, "Friend_Head", ValueType.INT);
				_AddKey(i, "Friend_Leg", ValueType.INT);
				_AddKey(i, "Friend_Shoulder", ValueType.INT);
				_AddKey(i, "Friend_Back", ValueType.INT);
				_AddKey(i, "Friend_WeaponA", ValueType.INT);
				_AddKey(i, "Friend_WeaponB", ValueType.INT);
				_AddKey(i, "Friend_Horse", ValueType.INT);
			}
			// 10 × 60 = 600 keys, from "Perfect_1_1_1" to "Perfect_1_10_60".
			for(int o = 1; o < 11; ++o)
			{
				for(int t = 1; t <= 60; ++t)
				{
					string key = "Perfect_1_" + o + "_" + t;
					_AddKey(i, key, ValueType.INT);
				}
			}
			_AddKey(i, "Perfect_Count", ValueType.INT);
			//Record
			_AddKey(i, "Record_Sword_kill", ValueType.INT);
			_AddKey(i, "Record_Spear_kill", ValueType.INT);
			_AddKey(i, "Record_Lance_kill", ValueType.INT);
			_AddKey(i, "Record_RushSkill_kill", ValueType.INT);
			_AddKey(i, "Record_Knight_kill", ValueType.INT);
			_AddKey(i, "Record_Pinch_Kill", ValueType.INT);
			_AddKey(i, "Record_Total_Kill", ValueType.INT);
			_AddKey(i, "Record_Orz_Kill", ValueType.INT);
			_AddKey(i, "Record_PvP_Kill", ValueType.INT);
			// Keyed by monster ID, so each ID yields a single "Record_<id>_Kill" key even when
			// several table entries share it.
			Dictionary<int, string> keys = new Dictionary<int, string>();
			foreach(CMonsterEntry entry in CommonData.m_pMonsterTable.m_mapEntry.Values)
			{
				if(!keys.ContainsKey(entry.m_iID))
				{
					keys.Add(entry.m_iID, "Record_" + entry.m_iID + "_Kill");
				}
			}
			foreach(string record_key in keys.Values)
			{
				_AddKey(i, record_key, ValueType.INT);
			}
			keys.Clear(); keys = null;
			ArrayList array = new ArrayList();
			array.Add( m_vIntKeys );
			array.Add( m_vFloatKeys );
			array.Add( m_vStringKeys );
			string keylist = MiniJSON.Json.Serialize(array);
			PlayerPrefs.SetString( i + "_KeyList", keylist );
			array.Clear(); array = null;
		}
	}
	
	/// <summary>
	/// Copies "&lt;account&gt;_&lt;key&gt;" from PlayerPrefs into the matching per-account
	/// dictionary under the bare key. Missing entries are skipped, so absent keys stay absent
	/// instead of taking a default.
	/// </summary>
	private static void _AddKey(int account_id, string key, ValueType type)
	{
		if(PlayerPrefs.HasKey(account_id + "_" + key))
		{
			string value = string.Empty;
			switch(type)
			{
			case ValueType.INT:
				if(m_vIntKeys.ContainsKey( key ))
				{
					m_vIntKeys[ key ] = PlayerPrefs.GetInt(account_id + "_" + key);	
				}
				else
				{
					m_vIntKeys.Add( key, PlayerPrefs.GetInt(account_id + "_" + key) );
				}
				break;
			case ValueType.FLOAT:
				if(m_vFloatKeys.ContainsKey( key ))
				{
					m_vFloatKeys[ key ] = PlayerPrefs.GetFloat(account_id + "_" + key);	
				}
				else
				{
					m_vFloatKeys.Add( key, PlayerPrefs.GetFloat(account_id + "_" + key) );
				}
				break;
			case ValueType.STRING:
				if(m_vStringKeys.ContainsKey( key ))
				{
					m_vStringKeys[ key ] = PlayerPrefs.GetString(account_id + "_" + key);	
				}
				else
				{
					m_vStringKeys.Add( key, PlayerPrefs.GetString(account_id + "_" + key) );
				}
				break;
			}
		}
	}
	
	private enum ValueType
	{
		INT,
		FLOAT,
		STRING,
	};
	
	// "...Reward" values: StorePage gives the reward at 1
	public enum State
	{
		GIVE_NOT = 1,
	};
	
	/// <summary>
	/// Prefixes the key with the current "RoleMode" int (default 0). With RoleMode 2 and key
	/// "Weapon", it stores "Role2_Weapon" among the per-account ints.
	/// </summary>
	public static void SaveRoleItem(string key, int itemID)
	{
		int role = GetInt("RoleMode", 0);
		SetInt("Role" + role.ToString() + "_" + key, itemID);
	}
	
	/// <summary>
	/// Mirrors the PlayerPrefs members this class uses, so another backing store can implement the
	/// same calls.
	/// </summary>
	private interface IPlayerPrefs
	{
		void DeleteAll();
		void DeleteKey(string key);
		float GetFloat(string key, float defaultValue = 0f);
		int GetInt(string key, int defaultValue = 0);
		string GetString(string key, string defaultValue = "");
		bool HasKey(string key);
		void Save();
		void SetFloat(string key, float value);
		void SetInt(string key, int value);
		void SetString(string key, string value);
	}
	
	/// <summary>
	/// Keeps every value in one dictionary, saved under Application.persistentDataPath as Base64
	/// text of the encrypted JSON. The key is the SHA-256 hash and the IV the MD5 hash of keygen
	/// joined to fixed suffixes. That gives a 32-byte key and a 16-byte IV matching Rijndael's
	/// default block size, so the same keygen always reopens the same file.
	/// </summary>
	private class FilePlayerPrefs : IPlayerPrefs
	{
		string path;
		ICryptoTransform encryptor;
		Dictionary<string, object> dict;
		public FilePlayerPrefs(string file, string keygen)
		{
			Rijndael rij = Rijndael.Create();
			rij.Key = SHA256.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(keygen + "Apocalypse"));
			rij.IV = MD5.Create().ComputeHash(UTF8Encoding.UTF8.GetBytes(keygen + "Knights"));
			rij.Mode = CipherMode.CBC;
			rij.Padding = PaddingMode.PKCS7;
			encryptor = rij.CreateEncryptor();
			path = Application.persistentDataPath + "/" + file;
			// Any failure in reading, Base64 decoding, decryption or parsing is swallowed, and a
			// null result becomes an empty dictionary, so a missing or damaged file starts out
			// empty.
			try
			{
				byte[] bytes = Convert.FromBase64String(File.ReadAllText(path));
				string json = Encoding.UTF8.GetString(rij.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
				dict = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
			}
			catch {}
			dict = dict ?? new Dictionary<string, object>();
		}
		public void Save()
		{
			// Creates the parent directory first so the first save can write the file, then
			// encrypts the whole dictionary.
			new FileInfo(path).Directory.Create();
			byte[] bytes = UTF8Encoding.UTF8.GetBytes(MiniJSON.Json.Serialize(dict));
			File.WriteAllText(path, Convert.ToBase64String(encryptor.TransformFinalBlock(bytes, 0, bytes.Length)));
		}
		public bool HasKey(string key)
		{
			return dict.ContainsKey(key);
		}
		public void DeleteAll()
		{
			dict.Clear();
		}
		public void DeleteKey(string key)
		{
			dict.Remove(key);
		}
		public int GetInt(string key, int defaultValue = 0)
		{
			// MiniJSON parses integers as long and decimals as double, so SetInt stores long and
			// SetFloat stores double to round-trip. A stored value of any other type returns the
			// default.
			return dict.ContainsKey(key) && dict[key] is long ? Convert.ToInt32(dict[key]) : defaultValue;
		}
		public float GetFloat(string key, float defaultValue = 0f)
		{
			return dict.ContainsKey(key) && dict[key] is double ? Convert.ToSingle(dict[key]) : defaultValue;
		}
		public string GetString(string key, string defaultValue = "")
		{
			return dict.ContainsKey(key) && dict[key] is string ? (string)dict[key] : defaultValue;
		}
		public void SetInt(string key, int value)
		{
			dict[key] = (long)value;
		}
		public void SetFloat(string key, float value)
		{
			dict[key] = (double)value;
		}
		public void SetString(string key, string value)
		{
			dict[key] = value;
		}
	}
}
