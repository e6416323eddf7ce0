/*
 * Holds a step table of friend-count thresholds with bonus rates, and looks up the rate and the
 * next threshold for a given friend count.
 */
using System.Collections.Generic;


public class CFriendBonusEntry : GUtTableEntry
{
    public List<SFriendBonus> m_vBonusData = new List<SFriendBonus>();

    public CFriendBonusEntry()
    {
        
    }

    /// <summary>
    /// Each call appends a {0,0} step, then reads count,rate pairs starting at column 0. An odd
    /// last column is ignored.
    /// </summary>
    public override void _Update(string [] sRow)
    {
        SFriendBonus q;
        q.m_iNum = 0;
        q.m_iRate = 0;
        m_vBonusData.Add(q);
		for( int i = 0; i < sRow.Length-1; i += 2 )
        {
            SFriendBonus q2;
            q2.m_iNum = int.Parse(sRow[i]);
            q2.m_iRate = int.Parse(sRow[i + 1]);
            m_vBonusData.Add(q2);
        }
    }

    //返回加成的百分比
    public float GetBonusPercentage(int iFriendNum)
    {
        // Example: the row 3,10,5,20 gives steps 0, 3 and 5. For 4 friends the rate is 10,
        // returned as 0.1, and GetNextRange(4) returns 5. Steps must be in ascending count order.
        int iBonus = m_vBonusData.Count != 0 ? m_vBonusData[0].m_iRate : 0;
        foreach (SFriendBonus i in m_vBonusData)
        {
            if (i.m_iNum > iFriendNum)
                break;
            iBonus = i.m_iRate;
        }
        return iBonus / 100f;
    }

    //返回当前UI文字应该在的调整处
    public int GetNextRange(int iFriendNum)
    {
        foreach (SFriendBonus i in m_vBonusData)
        {
            if (i.m_iNum > iFriendNum)
                return i.m_iNum;
        }
        return int.MaxValue;
    }
}
