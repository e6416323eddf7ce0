/*
 * Turns the finder's cell-by-cell route into a shorter list of world points, written into an
 * output list owned by the caller. AdjustPath first finds spans of cells joined by an
 * obstacle-free straight line, then walks the cells, emitting cell centres only at span ends or
 * single steps. For routes of more than two cells it swaps the end points for cell-edge points and
 * wraps them with the exact start and end positions.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFindAdjuster
{
	private enum Direction
	{
		None,
		Left,
		Top,
		Right,
		Bottom,
	}
	/// <summary>
	/// A half-open index range into the cell list: the start cell has a clear straight line to the
	/// end cell, so every cell strictly between them is skipped.
	/// </summary>
	private class CombineInfo
	{
		public int m_StInfoIndex;
		public int m_EdInfoIndex;
	}


	private PathFindData 				m_Data;
	private List<CombineInfo>			m_CombineInfoList			= new List<CombineInfo>();
	private List<PathFindFindInfo>      m_InfoList;
	private List<Vector3>				m_ResultList;

	public Vector3						m_StPoint					= Vector3.zero;
	public Vector3						m_EdPoint					= Vector3.zero;

	/// <summary>
	/// it can be null, because it depend on whether it has 'CombileInfo' for index 'findInfoIndex'
	/// </summary>
	private CombineInfo _FindCombineInfo(int findInfoIndex)
	{
		CombineInfo info = null;
		// Takes the first span whose range holds the index, so the cell a span ends on matches
		// only if a later span starts there.
		foreach (CombineInfo i in m_CombineInfoList)
		{
			if( findInfoIndex >= i.m_StInfoIndex && findInfoIndex < i.m_EdInfoIndex )
			{
				info = i;
				break;
			}
		}

		return info;
	}

	private void _CalCombine()
	{
		m_CombineInfoList.Clear();
        // Keeps only the farthest clear target for each start cell; e.g. with five cells 0..4 in
        // open line, i=0 gives [0,4), and [1,4) and [2,4) are dropped below.
        for (int i = 0; i < m_InfoList.Count - 2; ++i)
		{
			CombineInfo info = null;
			// Searching down from the last cell makes the first clear line the longest; j stays
			// above i+1 because a span to a neighbouring cell saves nothing.
			for (int j = m_InfoList.Count - 1; j > i + 1; --j)
			{
				int r0 = m_InfoList[i].m_Node.m_iIndexInList;
				int r1 = m_InfoList[j].m_Node.m_iIndexInList;
				if (!m_Data.HaveObstacle(m_Data.GetRow(r0), m_Data.GetCol(r0), m_Data.GetRow(r1), m_Data.GetCol(r1)))
				{
					info = new CombineInfo();
					info.m_StInfoIndex = i;
					info.m_EdInfoIndex = j;
					break;
				}
			}

			if( info == null )
				continue;
			
			if( m_CombineInfoList.Count == 0 )
			{
				m_CombineInfoList.Add(info);
				continue;
			}
			
			// A span overlapping the previous one but reaching further trims the previous span to
			// end where this one starts, when that shorter line is clear, so spans stay ordered and never overlap.
			int p0 = m_InfoList[m_CombineInfoList[m_CombineInfoList.Count - 1].m_StInfoIndex].m_Node.m_iIndexInList;
			int p1 = m_InfoList[info.m_StInfoIndex].m_Node.m_iIndexInList;
			if (info.m_StInfoIndex < m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex &&
			    info.m_EdInfoIndex > m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex &&
			    !m_Data.HaveObstacle(m_Data.GetRow(p0), m_Data.GetCol(p0), m_Data.GetRow(p1), m_Data.GetCol(p1)))
			{
				m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex = info.m_StInfoIndex;
				m_CombineInfoList.Add(info);
			}
			else if (info.m_StInfoIndex >= m_CombineInfoList[m_CombineInfoList.Count - 1].m_EdInfoIndex)
			{
				m_CombineInfoList.Add(info);
			}
		}
	}

	private void _CalCombinedLineToResult()
	{
		m_ResultList.Clear();
		Vector3 v = Vector3.zero;
		// Rect x and y map to world x and z, with y left at 0.
		Rect rect = m_InfoList[0].m_Node.m_Rect;
		v.x = rect.xMin + rect.width / 2.0f;
		v.z = rect.yMin + rect.height / 2.0f;
		m_ResultList.Add(v);
		// Inside a span the walk jumps to the span's end cell, otherwise to the next cell, adding
		// that cell's centre; the five-cell example yields the centres of cells 0 and 4.
		for (int i = 0; i < m_InfoList.Count - 1; )
		{
			CombineInfo info = _FindCombineInfo(i);
			if (info != null)
			{
				rect = m_InfoList[info.m_EdInfoIndex].m_Node.m_Rect;
				v.x = rect.xMin + rect.width / 2.0f;
				v.z = rect.yMin + rect.height / 2.0f;
				m_ResultList.Add(v);
				i = info.m_EdInfoIndex;
			}
			else
			{
				rect = m_InfoList[i + 1].m_Node.m_Rect;
				v.x = rect.xMin + rect.width / 2.0f;
				v.z = rect.yMin + rect.height / 2.0f;
				m_ResultList.Add(v);
				++i;
			}
		}
	}

	/// <summary>
	/// Compares the cell before infoIndex with the cell at infoIndex: a row change picks Left or
	/// Right, otherwise the column picks Bottom or Top. For the same step it gives the opposite
	/// side from _GetGoNextDirectionInInfoList.
	/// </summary>
	private Direction _GetReturnPreviousDirectionInInfoList(int infoIndex)
	{
		if (m_Data == null || m_InfoList == null || m_InfoList.Count < 2)
			return Direction.None;
		if (infoIndex == 0)
			return Direction.None;

		PathFindFindInfo cur = m_InfoList[infoIndex - 1];
		PathFindFindInfo next = m_InfoList[infoIndex];

		int curRow = m_Data.GetRow(cur.m_Node.m_iIndexInList);
		int curCol = m_Data.GetCol(cur.m_Node.m_iIndexInList);
		int nextRow = m_Data.GetRow(next.m_Node.m_iIndexInList);
		int nextCol = m_Data.GetCol(next.m_Node.m_iIndexInList);
		if (curRow != nextRow)
		{
			return (curRow > nextRow ? Direction.Left : Direction.Right);
		}
		else // curCol != nextCol
		{
			return (curCol > nextCol ? Direction.Bottom : Direction.Top);
		}
	}

	/// <summary>
	/// Compares the cell at infoIndex with the next one; None for the last index or fewer than two
	/// cells.
	/// </summary>
	private Direction _GetGoNextDirectionInInfoList(int infoIndex)
	{
		if (m_Data == null || m_InfoList == null || m_InfoList.Count < 2)
			return Direction.None;
		if (infoIndex == (m_InfoList.Count - 1))
			return Direction.None;

		PathFindFindInfo cur = m_InfoList[infoIndex];
		PathFindFindInfo next = m_InfoList[infoIndex + 1];

		int curRow = m_Data.GetRow(cur.m_Node.m_iIndexInList);
		int curCol = m_Data.GetCol(cur.m_Node.m_iIndexInList);
		int nextRow = m_Data.GetRow(next.m_Node.m_iIndexInList);
		int nextCol = m_Data.GetCol(next.m_Node.m_iIndexInList);
		if (curRow != nextRow)
		{
			return (curRow > nextRow ? Direction.Right : Direction.Left);
		}
		else // curCol != nextCol
		{
			return (curCol > nextCol ? Direction.Top : Direction.Bottom);
		}
	}

	/// <summary>
	/// Midpoint of the named edge, with rect y as world z; None falls back to the centre.
	/// </summary>
	private Vector3 _GetRectPosition(PathFindFindInfo findInfo, Direction dir)
	{
		Vector3 v = Vector3.zero;
		Rect rect = findInfo.m_Node.m_Rect;
		switch (dir)
		{
		case Direction.Left:
			v.x = rect.xMin;
			v.z = rect.yMin + rect.height / 2.0f;
			break;

		case Direction.Top:
			v.x = rect.xMin + rect.width / 2.0f;
			v.z = rect.yMin + rect.height;
			break;

		case Direction.Right:
			v.x = rect.xMax;
			v.z = rect.yMin + rect.height / 2.0f;
			break;

		case Direction.Bottom:
			v.x = rect.xMin + rect.width / 2.0f;
			v.z = rect.yMin;
			break;

		default:
			v.x = rect.xMin + rect.width / 2.0f;
			v.z = rect.yMin + rect.height / 2.0f;
			break;
		}

		return v;
	}

	public void AdjustPath(Vector3 st,Vector3 ed)
	{
		// 合併直線
		_CalCombine();
		_CalCombinedLineToResult();
		// The first and last centres become edge midpoints and st and ed are added outside them,
		// e.g. [c0, c4] becomes [st, edge 0, edge 4, ed]; shorter routes ignore st and ed.
		if (m_InfoList.Count > 2)
		{
			// 取得搜尋結果 起點 移動方向
			Direction dir = _GetGoNextDirectionInInfoList(0);
			
			// 取得搜尋結果 終點 返回方向
			Direction edDir = _GetReturnPreviousDirectionInInfoList(m_InfoList.Count - 1);
			if (dir != Direction.None && edDir != Direction.None)
			{
				Vector3 v = _GetRectPosition(m_InfoList[0], dir);
				Vector3 v1 = _GetRectPosition(m_InfoList[m_InfoList.Count - 1], edDir);
				m_ResultList[0] = v;
				m_ResultList[m_ResultList.Count - 1] = v1;
				m_ResultList.Insert(0, st);
				m_ResultList.Add(ed);
			}
		}
	}

	/// <summary>
	/// The lists are kept by reference; AdjustPath needs at least one cell in list.
	/// </summary>
	public void Init(PathFindData data,List<PathFindFindInfo> list,List<Vector3> resList)
	{
		m_Data = data;
		m_InfoList = list;
		m_ResultList = resList;
	}

}
