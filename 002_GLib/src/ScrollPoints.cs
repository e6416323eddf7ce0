/*
 * Draws a strip of indicator images with Unity's immediate-mode GUI, marking where the focused
 * item sits within a longer list. Reset sets the point and item counts, and SetFocusItem maps the
 * item index to m_iPointIndex. OnGUI reads that index each frame. Drawing starts at m_Position and
 * moves along one axis by each drawn texture's width or height.
 */
using UnityEngine;

public class ScrollPoints : MonoBehaviour {

    public int guiDepth;
	/// <summary>
	/// OnGUI reads four slots: 0 is the start cap (and the end cap when horizontal), 1 is a plain
	/// point, 2 is the current point, and 3 is the end cap when vertical.
	/// </summary>
	public Texture[] TScrollPoints;
	public Vector2 m_Position;
	public int m_iMaxPoint = 10;
	public int m_iPointIndex;
    public int m_iMaxItemCount = 10;
	public int m_iItemIndex;

    public enum eScrollTyp
    {
        VERTICAL,//세로
        HONRIZONTAL,//가로
    }
    private Vector2 m_TempPos;
    public eScrollTyp m_ScrollType;

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }
	void Start () {
	
	}
	
	void Update () {
	
	}
    void OnGUI()
    {
        GUI.depth = guiDepth;
        GUI.matrix = CUICommon.GUIMatrix;

        m_TempPos = m_Position;

        CUICommon.DrawTexture(TScrollPoints[0], m_Position);
        if (m_ScrollType == eScrollTyp.VERTICAL)
        {
            m_TempPos.y += TScrollPoints[0].height;
        }
        else
        {
            m_TempPos.x += TScrollPoints[0].width;
        }
        for (int i = 0; i != m_iMaxPoint; i++ )
        {
            if(i == m_iPointIndex)
            {
                CUICommon.DrawTexture(TScrollPoints[2], m_TempPos);
                if (m_ScrollType == eScrollTyp.VERTICAL)
                {
                    m_TempPos.y += TScrollPoints[2].height;                    
                }
                else
                {
                    m_TempPos.x += TScrollPoints[2].width;
                }
            }
            else
            {
                CUICommon.DrawTexture(TScrollPoints[1], m_TempPos);
                if (m_ScrollType == eScrollTyp.VERTICAL)
                {
                    m_TempPos.y += TScrollPoints[1].height;
                }
                else
                {
                    m_TempPos.x += TScrollPoints[1].width;
                }
            }
        }

        if (m_ScrollType == eScrollTyp.VERTICAL)
        {
            CUICommon.DrawTexture(TScrollPoints[3], m_TempPos);
        }
        else
        {
            CUICommon.DrawTexture(TScrollPoints[0], m_TempPos);
        }

    }
	public void Reset(int max_point,int max_item_count, int item_index)
	{
		m_iMaxPoint = max_point;
        m_iMaxItemCount = max_item_count;
		// The counts are set first because SetFocusItem maps the index using them.
		SetFocusItem(item_index);
	}
    public void SetFocusItem(int item_index)
    {
        m_iItemIndex = item_index;
     
		if(m_iMaxItemCount > m_iMaxPoint)
        {
            // Integer scaling of the item index onto the points: with 25 items and 10 points, item
            // 12 gives 120/25 = 4 and item 24 gives 9.
            m_iPointIndex = m_iItemIndex * m_iMaxPoint / m_iMaxItemCount;
            // An index at or past the item count would land past the last point (item 25 gives
            // 10), so it is clamped to 9.
            if (m_iPointIndex >= m_iMaxPoint)
            {
                m_iPointIndex = m_iMaxPoint - 1;
            }
        } 
        else
        {
            // When there are no more items than points, each item has its own point.
            m_iPointIndex = m_iItemIndex;
        }
    }
}
