/*
 * Holds one reward multiplier and one on/off flag for each of five modes (Camelot, Arena, Arena02,
 * Pvp, Arena04) and three reward kinds (silver, exp, fp). Values are first loaded from misc table
 * entry 10301 on the client, then replaced by a server query when Start runs. Each raw value goes
 * through _UpdateValue, which clamps the multiplier to [1,3] and sets the flag only when the value
 * is strictly between 1 and 3 inclusive of 3. The server path first restores the client values,
 * then overwrites them with any row whose time window contains the server's current time, and
 * reports the outcome through fnCallback.
 */
using UnityEngine;
using System;

public class ServerActionChecker : MonoBehaviour {
	
	/// <summary>
	/// A flag is true only when its raw source value passed _CheckAction, so a clamped multiplier
	/// of 3 can still come with a false flag if the raw value was above 3.
	/// </summary>
	public bool Use_Camelot_Silver_Bonus;
	public bool Use_Camelot_Exp_Bonus;
	public bool Use_Camelot_Fp_Bonus;
	public bool Use_Arena_Silver_Bonus;
	public bool Use_Arena_Exp_Bonus;
	public bool Use_Arena_Fp_Bonus;
	public bool Use_Arena02_Silver_Bonus;
	public bool Use_Arena02_Exp_Bonus;
	public bool Use_Arena02_Fp_Bonus;
	public bool Use_Pvp_Silver_Bonus;
	public bool Use_Pvp_Exp_Bonus;
	public bool Use_Pvp_Fp_Bonus;
	public bool Use_Arena04_Silver_Bonus;
	public bool Use_Arena04_Exp_Bonus;
	public bool Use_Arena04_Fp_Bonus;
	/// <summary>
	/// Multipliers kept within [1,3] by _LimitRangeValue; 1 means no bonus.
	/// </summary>
	public float Camelot_Silver_Bonus;
	public float Camelot_Exp_Bonus;
	public float Camelot_Fp_Bonus;
	public float Arena_Silver_Bonus;
	public float Arena_Exp_Bonus;
	public float Arena_Fp_Bonus;
	public float Arena02_Silver_Bonus;
	public float Arena02_Exp_Bonus;
	public float Arena02_Fp_Bonus;
	public float Pvp_Silver_Bonus;
	public float Pvp_Exp_Bonus;
	public float Pvp_Fp_Bonus;
	public float Arena04_Silver_Bonus;
	public float Arena04_Exp_Bonus;
	public float Arena04_Fp_Bonus;
	/// <summary>
	/// Called with the result of the last processed server row after each query; may be null.
	/// </summary>
	public Action<bool> fnCallback;

	private static ServerActionChecker m_Instance = null;

	public static ServerActionChecker Instance
	{
		get
		{
			// The first access creates a persistent GameObject and loads client values before
			// returning, so reading Instance stalls until CommonData is ready.
			if (m_Instance == null)
			{
				GameObject go = new GameObject("ServerActionChecker");
				m_Instance = go.AddComponent<ServerActionChecker>();
				m_Instance._InitBonusFromClient();
				DontDestroyOnLoad(go);

			}
			return m_Instance;
		}
	}
	
	/// <summary>
	/// Unity runs Start after the component is added, so the server query follows the client-table
	/// load done in Instance.
	/// </summary>
	void Start()
	{
		QueryServerAction();
	}

	public void QueryServerAction()
	{
		K1DBRequest.QueryServerAction(_QueryResult);
	}

	/// <summary>
	/// Resets all flags to false and the Camelot and Arena multipliers to 1, then reloads
	/// client-table values, so callers end with client defaults rather than bare 1s.
	/// </summary>
	public void ClearAllFlags()
	{
		Use_Camelot_Silver_Bonus = false;
		Use_Camelot_Exp_Bonus = false;
		Use_Camelot_Fp_Bonus = false;
		Use_Arena_Silver_Bonus = false;
		Use_Arena_Exp_Bonus = false;
		Use_Arena_Fp_Bonus = false;
		Use_Arena02_Silver_Bonus = false;
		Use_Arena02_Exp_Bonus = false;
		Use_Arena02_Fp_Bonus = false;
		Use_Pvp_Silver_Bonus = Use_Pvp_Exp_Bonus = Use_Pvp_Fp_Bonus = false;
		Use_Arena04_Silver_Bonus = Use_Arena04_Exp_Bonus = Use_Arena04_Fp_Bonus = false;
		Camelot_Silver_Bonus  = 1f;
		Camelot_Exp_Bonus = 1f;
		Camelot_Fp_Bonus = 1f;
		Arena_Silver_Bonus  = 1f;
		Arena_Exp_Bonus = 1f;
		Arena_Fp_Bonus = 1f;
		Arena02_Silver_Bonus  = 1f;
		Arena02_Exp_Bonus = 1f;
		Arena02_Fp_Bonus = 1f;
		Arena04_Silver_Bonus  = 1f;
		Arena04_Exp_Bonus = 1f;
		Arena04_Fp_Bonus = 1f;
		
		_InitBonusFromClient();
	}

	void _QueryResult(DBResultSet rs)
	{
		// Starting from client defaults means an empty or fully expired result leaves the table
		// values in effect.
		ClearAllFlags();

		// No rows: returns before fnCallback, so listeners get no call.
		if( rs.RowCount() == 0)
		{
			return;
		}

		// Overwritten per row, so the value passed to fnCallback reflects only the last fetched
		// row; a later active row also overwrites earlier values.
		bool OK = false;
		for(int i = 0 ;i < rs.RowCount();++i)
		{
			if(rs.FetchRow())
			{
				// Dates and times come as separate strings and are joined with a space before
				// parsing; column 0 is not read.
				string start_date = rs.GetFieldString(1);
				string end_date = rs.GetFieldString(2);
				string start_time = rs.GetFieldString(3);
				string end_time = rs.GetFieldString(4);

				float Camelot_Silver = (float)rs.GetFieldDouble(5);
				float Camelot_Exp = (float)rs.GetFieldDouble(6);
				float Camelot_Fp = (float)rs.GetFieldDouble(7);
				float Arena_Silver = (float)rs.GetFieldDouble(8);
				float Arena_Exp = (float)rs.GetFieldDouble(9);
				float Arena_Fp = (float)rs.GetFieldDouble(10);
				float Arena02_Silver = (float)rs.GetFieldDouble(11);
				float Arena02_Exp = (float)rs.GetFieldDouble(12);
				float Arena02_Fp = (float)rs.GetFieldDouble(13);
				string cur_date = rs.GetFieldString(14);
				string cur_time = rs.GetFieldString(15);
				
				float Pvp_Silver = (float)rs.GetFieldDouble(16);
				float Pvp_Exp = (float)rs.GetFieldDouble(17);
				float Pvp_Fp = (float)rs.GetFieldDouble(18);
				float Arena04_Silver = (float)rs.GetFieldDouble(19);
				float Arena04_Exp = (float)rs.GetFieldDouble(20);
				float Arena04_Fp = (float)rs.GetFieldDouble(21);
				
				
				DateTime start_datetime = DateTime.Parse(start_date + " " + start_time);
				DateTime end_datetime = DateTime.Parse(end_date + " " + end_time);
				// The current time is taken from the row itself, so the window test uses server
				// time, not the device clock.
				DateTime cur_datetime = DateTime.Parse(cur_date + " " + cur_time);
				
				// Strict comparisons: a current time equal to the start or end does not count as
				// inside the window.
				if(cur_datetime.CompareTo(start_datetime) > 0 && cur_datetime.CompareTo(end_datetime) < 0)
				{
					_UpdateValue(Camelot_Silver, ref Camelot_Silver_Bonus, ref Use_Camelot_Silver_Bonus);
					_UpdateValue(Camelot_Exp, ref Camelot_Exp_Bonus, ref Use_Camelot_Exp_Bonus);
					_UpdateValue(Camelot_Fp, ref Camelot_Fp_Bonus, ref Use_Camelot_Fp_Bonus);
					_UpdateValue(Arena_Silver, ref Arena_Silver_Bonus, ref Use_Arena_Silver_Bonus);
					_UpdateValue(Arena_Exp, ref Arena_Exp_Bonus, ref Use_Arena_Exp_Bonus);
					_UpdateValue(Arena_Fp, ref Arena_Fp_Bonus, ref Use_Arena_Fp_Bonus);
					_UpdateValue(Arena02_Silver, ref Arena02_Silver_Bonus, ref Use_Arena02_Silver_Bonus);
					_UpdateValue(Arena02_Exp, ref Arena02_Exp_Bonus, ref Use_Arena02_Exp_Bonus);
					_UpdateValue(Arena02_Fp, ref Arena02_Fp_Bonus, ref Use_Arena02_Fp_Bonus);
					_UpdateValue(Pvp_Silver, ref Pvp_Silver_Bonus, ref Use_Pvp_Silver_Bonus);
					_UpdateValue(Pvp_Exp, ref Pvp_Exp_Bonus, ref Use_Pvp_Exp_Bonus);
					_UpdateValue(Pvp_Fp, ref Pvp_Fp_Bonus, ref Use_Pvp_Fp_Bonus);
					_UpdateValue(Arena04_Silver, ref Arena04_Silver_Bonus, ref Use_Arena04_Silver_Bonus);
					_UpdateValue(Arena04_Exp, ref Arena04_Exp_Bonus, ref Use_Arena04_Exp_Bonus);
					_UpdateValue(Arena04_Fp, ref Arena04_Fp_Bonus, ref Use_Arena04_Fp_Bonus);
					OK = true;
				}
				else
				{
					OK = false;	//不再适用日期
				}
			}
		}

		if (fnCallback != null)
		{
			fnCallback(OK);
		}
	}

	//限制数值大小[1,3]
	float _LimitRangeValue(float fValue)
	{
		// Example: 0.5 becomes 1, 2.2 stays 2.2, 4.0 becomes 3.
		if (fValue < 1f)
		{
			fValue = 1f;
		}
		if (fValue > 3f)
		{
			fValue = 3f;
		}
		return fValue;
	}

	/// <summary>
	/// Returns true only for values above 1 and at most 3; a value within float.Epsilon of 1 counts
	/// as no bonus.
	/// </summary>
	bool _CheckAction(float fValue)
	{
		if (fValue < 1f)
		{
			return false;
		}
		if (Math.Abs(fValue - 1f) < float.Epsilon)
		{
			return false;
		}
		if (fValue > 3f)
		{
			return false;
		}
		return true;
	}

	void _UpdateValue(float val, ref float fRefValue, ref bool bAction)
	{
		// The flag is computed from the unclamped value, so 4.0 yields multiplier 3 with the flag
		// false.
		bAction = _CheckAction(val);
		fRefValue = _LimitRangeValue(val);
	}

	/// <summary>
	/// Spins until CommonData.ReadyToUse is true, then reads params 1 to 15 of entry 10301 in mode
	/// order Camelot, Arena, Arena02, Pvp, Arena04, each with silver, exp, fp.
	/// </summary>
	void _InitBonusFromClient()
	{
		while (!CommonData.ReadyToUse) ;
		// Table params are scaled by 0.001, so a stored 1500 gives a 1.5 multiplier and 1000 gives
		// 1, which leaves the flag off.
		float Camelot_Silver = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[1]*0.001f;
		float Camelot_Exp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[2] * 0.001f;
		float Camelot_Fp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[3] * 0.001f;
		float Arena_Silver = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[4] * 0.001f;
		float Arena_Exp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[5] * 0.001f;
		float Arena_Fp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[6] * 0.001f;
		float Arena02_Silver = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[7] * 0.001f;
		float Arena02_Exp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[8] * 0.001f;
		float Arena02_Fp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[9] * 0.001f;
		
		float Pvp_Silver = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[10] * 0.001f;
		float Pvp_Exp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[11] * 0.001f;
		float Pvp_Fp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[12] * 0.001f;
		float Arena04_Silver = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[13] * 0.001f;
		float Arena04_Exp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[14] * 0.001f;
		float Arena04_Fp = CommonData.m_pMiscTable.m_mapEntry[10301].m_Params[15] * 0.001f;
		_UpdateValue(Camelot_Silver, ref Camelot_Silver_Bonus, ref Use_Camelot_Silver_Bonus);
		_UpdateValue(Camelot_Exp, ref Camelot_Exp_Bonus, ref Use_Camelot_Exp_Bonus);
		_UpdateValue(Camelot_Fp, ref Camelot_Fp_Bonus, ref Use_Camelot_Fp_Bonus);
		_UpdateValue(Arena_Silver, ref Arena_Silver_Bonus, ref Use_Arena_Silver_Bonus);
		_UpdateValue(Arena_Exp, ref Arena_Exp_Bonus, ref Use_Arena_Exp_Bonus);
		_UpdateValue(Arena_Fp, ref Arena_Fp_Bonus, ref Use_Arena_Fp_Bonus);
		_UpdateValue(Arena02_Silver, ref Arena02_Silver_Bonus, ref Use_Arena02_Silver_Bonus);
		_UpdateValue(Arena02_Exp, ref Arena02_Exp_Bonus, ref Use_Arena02_Exp_Bonus);
		_UpdateValue(Arena02_Fp, ref Arena02_Fp_Bonus, ref Use_Arena02_Fp_Bonus);
		_UpdateValue(Pvp_Silver, ref Pvp_Silver_Bonus, ref Use_Pvp_Silver_Bonus);
		_UpdateValue(Pvp_Exp, ref Pvp_Exp_Bonus, ref Use_Pvp_Exp_Bonus);
		_UpdateValue(Pvp_Fp, ref Pvp_Fp_Bonus, ref Use_Pvp_Fp_Bonus);
		_UpdateValue(Arena04_Silver, ref Arena04_Silver_Bonus, ref Use_Arena04_Silver_Bonus);
		_UpdateValue(Arena04_Exp, ref Arena04_Exp_Bonus, ref Use_Arena04_Exp_Bonus);
		_UpdateValue(Arena04_Fp, ref Arena04_Fp_Bonus, ref Use_Arena04_Fp_Bonus);
	}
}
