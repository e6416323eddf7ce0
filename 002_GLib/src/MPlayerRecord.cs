/*
 * Keeps a per-minute play-time counter and a record of how often each store entry is spent, both
 * persisted through MPlayerPrefab. Update adds 60 seconds to the stored "PR_PlayTime" after each
 * full minute and then calls _SubmitExpendLog. Spend counts live in prefs under "Expend_" plus the
 * store ID, with a matching "Dirty" flag. m_liExpendLog mirrors those keys in memory. It is filled
 * by _InitExpendLog once CommonData is ready, and ExpendLogAddBag adds entries for bag items that
 * have no key yet.
 */
using UnityEngine;
using System.Collections.Generic;
public class MPlayerRecord : MonoBehaviour 
{
	/// <summary>
	/// Seconds gathered since the last whole minute; the surplus over 60 carries into the next
	/// minute.
	/// </summary>
	private float m_fTimePass = 0f;
	private int m_iPlayTime = 0;

	private bool m_bExpendLogInit = false;
	private bool m_bExpendLogBag = false;
	private int m_iExpendLogUpdateIndex = 0;
	/// <summary>
	/// One in-memory spend record: store ID, spend count, and a dirty flag where 1 means changed.
	/// </summary>
	private struct SExpendLog
	{
		public int m_iStoreID;
		public int m_iCount;
		public int m_iDirty;
	}
	private List<SExpendLog> m_liExpendLog = new List<SExpendLog>();

	void OnDestroy()
	{
		m_liExpendLog.Clear();

		MRelease.ClearAllObjectPoint(this);
	}

	void Start()
	{
		Restart();
	}

	public void Restart()
	{
		m_iPlayTime = MPlayerPrefab.GetInt("PR_PlayTime", 0);

		// Resetting the init flag makes the next ExpendLog call rebuild the list if CommonData was
		// not ready here.
		m_bExpendLogInit = false;
		m_bExpendLogBag = false;
		m_iExpendLogUpdateIndex = 0;
		m_liExpendLog.Clear();
		if(CommonData.ReadyToUse)
			_InitExpendLog();
	}

	void Update()
	{
		m_fTimePass += Time.deltaTime;
		// Subtracting 60 rather than zeroing keeps the remainder, so a frame that ends at 60.3 s
		// leaves 0.3 s toward the next minute.
		if(m_fTimePass > 60f)
		{
			m_fTimePass -= 60;
			m_iPlayTime += 60;
			MPlayerPrefab.SetInt("PR_PlayTime", m_iPlayTime);

			_SubmitExpendLog();
		}
	}

	#region ExpendLog
	public void ExpendLog(StoreTableEntry pStoreItem)
	{
		if(pStoreItem == null)
			return;
		if(!m_bExpendLogInit)
			_InitExpendLog();
		string key = "Expend_" + pStoreItem.m_iID;
		// The prefs counter is always updated, but the in-memory list only changes when an entry
		// for this ID already exists in it.
		if(MPlayerPrefab.HasKey(key))
		{
			MPlayerPrefab.SetInt(key, MPlayerPrefab.GetInt(key)+1);
			MPlayerPrefab.SetInt(key+"Dirty", 1);
			for(int i=0; i!=m_liExpendLog.Count; ++i)
			{
				if(m_liExpendLog[i].m_iStoreID == pStoreItem.m_iID)
				{
					SExpendLog ps = m_liExpendLog[i];
					++ps.m_iCount;
					ps.m_iDirty = 1;
					m_liExpendLog[i] = ps;
					break;
				}
			}
		}
		else
		{
			// A first spend writes the key as 1 without adding a list entry.
			MPlayerPrefab.SetInt(key, 1);
			MPlayerPrefab.SetInt(key+"Dirty", 1);
		}
	}

	public void ExpendLogAddBag(CMainPlayer player)
	{
		// Runs once per Restart; later calls return at once until Restart clears the flag.
		if(m_bExpendLogBag)
			return;
		m_bExpendLogBag = true;

		foreach(ItemSets item in player.m_pItemBag.m_mapItems.Values)
		{
			foreach(StoreTableEntry pStoreItem in CommonData.m_pStoreTable.m_mapEntry.Values)
			{
				// Takes the first store entry for each bag item, then breaks.
				if(item.m_iItemID == pStoreItem.m_iItemID)
				{
					string key = "Expend_" + pStoreItem.m_iID;
					// Bag items only create in-memory entries (count 1, dirty) when no prefs key
					// exists; nothing is written to prefs here.
					if(!MPlayerPrefab.HasKey(key))
					{
						SExpendLog ps = new SExpendLog();
						ps.m_iStoreID = pStoreItem.m_iID;
						ps.m_iCount = 1;
						ps.m_iDirty = 1;
						m_liExpendLog.Add(ps);
					}
					break;
				}
			}
		}
	}

	void _InitExpendLog()
	{
		m_bExpendLogInit = true;

		foreach(StoreTableEntry pStoreItem in CommonData.m_pStoreTable.m_mapEntry.Values)
		{
			string key = "Expend_" + pStoreItem.m_iID;
			if(MPlayerPrefab.HasKey(key))
			{
				SExpendLog ps = new SExpendLog();
				ps.m_iStoreID = pStoreItem.m_iID;
				ps.m_iCount = MPlayerPrefab.GetInt(key);
				// A missing Dirty key defaults to 1, so loaded counts without a flag are treated
				// as changed.
				ps.m_iDirty = MPlayerPrefab.GetInt(key+"Dirty", 1);
				m_liExpendLog.Add(ps);
			}
		}
	}

	void _SubmitExpendLog()
	{
	}
	#endregion
}
