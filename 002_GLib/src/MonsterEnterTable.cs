/*
 * Parses monster spawn rows and groups them by wave and batch for lookup. _MakeEntry returns a new
 * entry for every row, regardless of its key. _Loaded files each entry into a fixed array of
 * waves, each holding a list of batches that hold entries. GetMonsterEnterData returns one batch
 * by its 1-based wave and batch numbers, or null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class MonsterEnterEntry : GUtTableEntry
{
	// Members
	public int		m_iSceneEntityID;
	public int		m_iMonsterID;
	public int		m_iValue;
	public int		m_iWaveNum;
	public int		m_iBatchNum;
	public int		m_iTime;
	public int		m_iAI;
	public int		m_iEnterType;
	public float	m_fRMin;
	public float	m_fRMax;
	public Rect		m_EnterRect;
	public float	m_fPopRate;
	public int		m_iOnStage;
	public string	m_sSound;
	
	// Constructor
	public MonsterEnterEntry() {}
	
	// Member Functions
	public override void _Update(string[] sRow)
	{
		m_iSceneEntityID 	= int.Parse(sRow[0]);
		m_iMonsterID		= int.Parse(sRow[1]);
		m_iValue			= int.Parse(sRow[2]);
		m_iWaveNum			= int.Parse(sRow[3]);
		m_iBatchNum			= int.Parse(sRow[4]);
		m_iTime				= int.Parse(sRow[5]);
		m_iAI				= int.Parse(sRow[6]); 
		m_iEnterType		= int.Parse(sRow[7]);
		m_fRMin				= float.Parse(sRow[8], CultureInfo.InvariantCulture);
		m_fRMax				= float.Parse(sRow[9], CultureInfo.InvariantCulture);
		m_EnterRect.x		= float.Parse(sRow[10], CultureInfo.InvariantCulture);
		m_EnterRect.y		= float.Parse(sRow[11], CultureInfo.InvariantCulture);
		// Columns 12 and 13 hold the far corner, so the size is the difference: x 2 and a column
		// 12 of 10 give a width of 8.
		m_EnterRect.width	= float.Parse(sRow[12], CultureInfo.InvariantCulture)-m_EnterRect.x;
		m_EnterRect.height	= float.Parse(sRow[13], CultureInfo.InvariantCulture)-m_EnterRect.y;
		m_fPopRate			= float.Parse(sRow[14], CultureInfo.InvariantCulture);
		m_iOnStage			= int.Parse(sRow[15]);
		m_sSound			= sRow[16];
	}
}

public class MonsterEnterBatchData
{	
	public	int							m_iBatchNum;
	public	float						m_fTime;
	public	List<MonsterEnterEntry>		m_vEntry	= new	List<MonsterEnterEntry>();
	/// <summary>
	/// The integer time is stored as a float.
	/// </summary>
	public MonsterEnterBatchData(int id, int time)
	{
		m_iBatchNum = id;
		m_fTime = time;
	}
}

public class MonsterEnterWaveData
{
	public	int										m_iWaveNum;
	public	List<MonsterEnterBatchData>				m_vBatch	= new	List<MonsterEnterBatchData>();
	
	public MonsterEnterWaveData() {}
	
	public void Clear()
	{	
		m_vBatch.Clear();
	}
}

public class MonsterEnterTable : GUtTableLoader
{
	// Members
	public MonsterEnterWaveData[]	m_vWaveData = new MonsterEnterWaveData[ 60 ];
	
	// Constructor
	public MonsterEnterTable()
	{
	}
	
	// Member Functions
	protected override GUtTableEntry _MakeEntry(int iKey)
	{
		return new MonsterEnterEntry();
	}
	protected override void _Loaded(GUtTableEntry entry)
	{
		MonsterEnterEntry pEntry = (MonsterEnterEntry)entry;
		
		if( m_vWaveData[pEntry.m_iWaveNum-1] == null )
		{
			// Make Wave Data
			m_vWaveData[pEntry.m_iWaveNum-1] = new MonsterEnterWaveData();
		}
		
		MonsterEnterWaveData pWave = m_vWaveData[pEntry.m_iWaveNum-1];
		pWave.m_iWaveNum = pEntry.m_iWaveNum;
		
		// A new batch is appended, whatever its number, when the wave has fewer batches than the
		// row's batch number. Batch numbers must therefore first appear in order 1, 2, 3 for index
		// batchNum-1 to match. With one batch stored, a row of batch 3 lands at index 1.
		if( pWave.m_vBatch.Count < pEntry.m_iBatchNum )
		{
			// Make Batch
			MonsterEnterBatchData pBatch = new MonsterEnterBatchData(pEntry.m_iBatchNum, pEntry.m_iTime);
			pWave.m_vBatch.Add(pBatch);			
			pBatch.m_vEntry.Add(pEntry);
		}
		else
		{
			// Later rows of a batch are added without their own time; the batch keeps the first
			// row's time.
			MonsterEnterBatchData pBatch = pWave.m_vBatch[pEntry.m_iBatchNum-1];
			pBatch.m_vEntry.Add(pEntry);
		}
	}
	
	public MonsterEnterBatchData GetMonsterEnterData(int wave_num, int batch_num)
	{
		// Only the upper bounds and waves with no rows are checked; a wave or batch of 0 or less
		// makes the lookup throw.
		if(wave_num > m_vWaveData.Length || m_vWaveData[wave_num-1] == null)
			return null;
		
		// A batch number above the stored count returns null.
		if(batch_num > m_vWaveData[wave_num-1].m_vBatch.Count)
			return null;
		
		return m_vWaveData[wave_num-1].m_vBatch[batch_num-1];
	}
}
