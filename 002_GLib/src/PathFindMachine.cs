/*
 * Answers a path request between two world positions on the grid. Init must run first: it gives
 * the finder and adjuster the same grid data and wires the adjuster to the finder's cell list and
 * to m_ResList. FindPath maps both positions to cells and moves blocked start or end cells to a
 * nearby free cell. It returns a two-point straight line whenever no search is needed, and
 * otherwise runs the finder and lets the adjuster smooth its cells into m_ResList.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFindMachine
{
	/// <summary>
	/// Cell coordinates for the breadth-first search in _FindNearNode.
	/// </summary>
	private class DijkstraNode
	{
		public int row;
		public int col;

		public DijkstraNode(int x, int y)
		{
			row = x;
			col = y;
		}
	}

	private PathFindData							m_Data;
	private PathFindFinder							m_Finder					= new PathFindFinder();
	private PathFindAdjuster						m_Adjuster					= new PathFindAdjuster();
	private Dictionary<int, DijkstraNode>			m_mapStoreDijkNode			= new Dictionary<int, DijkstraNode>();
	private Queue<DijkstraNode>						m_qDijkNode					= new Queue<DijkstraNode>();
	public List<Vector3>							m_ResList					= new List<Vector3>();

	/// <summary>
	/// The lists are cleared in place, not replaced, because the adjuster holds references to both.
	/// </summary>
	private void _ClearResultList()
	{
		// clear all results
		m_Finder.m_ResultList.Clear();
		m_ResList.Clear();
	}

	public void Init(PathFindData data)
	{
		m_Data = data;
		m_Finder.Init(data);
		m_Adjuster.Init(data, m_Finder.m_ResultList, m_ResList);
	}

	private void _DirectlyStToEd(Vector3 st, Vector3 ed)
	{
		m_ResList.Clear();
		m_ResList.Add(st);
		m_ResList.Add(ed);
	}

	public PathFindState FindPath(Vector3 st, Vector3 ed)
	{
		if( m_Data == null )
		{
			return PathFindState.NoInit;
		}

		_ClearResultList();
		
		
		int iStRow = m_Data.GetRowByPositionX(st.x);
		int iStCol = m_Data.GetColByPositionZ(st.z);
		int iEdRow = m_Data.GetRowByPositionX(ed.x);
		int iEdCol = m_Data.GetColByPositionZ(ed.z);
		
		if (iStRow < 0 || iStCol < 0 || iEdRow < 0 || iEdCol < 0)
		{
			// PathFind grid doesn't have enough range to calculate path
			return PathFindState.NotInBound;
		}
		PathFindNode stNode = m_Data.RowCol(iStRow, iStCol);
		PathFindNode edNode = m_Data.RowCol(iEdRow, iEdCol);

		// A blocked start cell ends the request early: the result runs only from st to the centre
		// of the nearest free cell, and the requested end is dropped.
		if (stNode.m_bIsObstacle)
		{
			PathFindNode node = _FindNearNode(iStRow, iStCol);
			if (node != null && !node.m_bIsObstacle)
			{
				ed.x = node.m_Rect.xMin + node.m_Rect.width * 0.5f;
				ed.z = node.m_Rect.yMin + node.m_Rect.height * 0.5f;
				_DirectlyStToEd(st, ed);
				return PathFindState.OK;
			}
		}

		// A blocked end cell is swapped for the nearest free cell, but the world position ed is
		// still used as the final point.
		if (edNode.m_bIsObstacle)
		{
			PathFindNode node = _FindNearNode(iEdRow, iEdCol);
			if (node != null && !node.m_bIsObstacle)
			{
				edNode = node;
				iEdRow = m_Data.GetRow(edNode.m_iIndexInList);
				iEdCol = m_Data.GetCol(edNode.m_iIndexInList);
			}
		}


		if (iStRow == iEdRow && iStCol == iEdCol)
		{	
			_DirectlyStToEd(st, ed);
			return PathFindState.OK;
		}

		if(!m_Data.HaveObstacle(
			   iStRow,
			   iStCol,
			   iEdRow,
			   iEdCol))
		{
			_DirectlyStToEd(st, ed);
			return PathFindState.OK;
		}

		m_Finder.FindByRowCol(iStRow, iStCol, iEdRow, iEdCol);

		if (m_Finder.m_ResultList.Count == 0)
		{
			return (m_Finder.IsExpandTooMuch ? PathFindState.ExpandTooMuch : PathFindState.PathNotExist);
		}
		
		// Two cells means start and end are neighbours, so a straight line is used.
		if (m_Finder.m_ResultList.Count == 2)
		{
			_DirectlyStToEd(st, ed);
			return PathFindState.OK;
		}
		m_Adjuster.AdjustPath(st, ed);
		return PathFindState.OK;
	}

	public void DrawFinderPath(CameraLineMaker lineMaker,Color color)
	{
		if( lineMaker == null )
		{
			return ;
		}
		
		// Draws the unsmoothed route between cell centres at height 0.
		for (int i = 0; i < m_Finder.m_ResultList.Count - 1; ++i)
		{
			Vector3 v = new Vector3(0.0f, 0.0f, 0.0f);
			Vector3 v2 = new Vector3(0.0f, 0.0f, 0.0f);

			Rect r = m_Finder.m_ResultList[i].m_Node.m_Rect;
			Rect r1 = m_Finder.m_ResultList[i + 1].m_Node.m_Rect;
			v.x = r.xMin + r.width / 2.0f;
			v.z = r.yMin + r.height / 2.0f;
			v2.x = r1.xMin + r1.width / 2.0f;
			v2.z = r1.yMin + r1.height / 2.0f;
	
			lineMaker.AddLine(v, v2, color);
		}
	}
	
	public void DrawResultPath(CameraLineMaker lineMaker,float height, Color color)
	{
		if( lineMaker == null )
		{
			return;
		}

		for (int i = 0; i < m_ResList.Count - 1; ++i)
		{
			Vector3 v = m_ResList[i];
			Vector3 v2 = m_ResList[i + 1];
			v.y = height;
			v2.y = height;
			lineMaker.AddLine(v, v2,color);
		}
	}

	/// <summary>
	/// Breadth-first search outward through blocked cells, testing neighbours in the order
	/// column-1, row+1, column+1, row-1 and returning the first free one. It gives up with null
	/// after more than 1000 expansions, and clears both collections for the next call.
	/// </summary>
	private PathFindNode _FindNearNode(int x, int y)
	{
		int count = 0;
		PathFindNode node = null;
		m_qDijkNode.Enqueue(new DijkstraNode(x, y));
		while (true)
		{
			DijkstraNode cur = m_qDijkNode.Dequeue();
			if (_CheckDijNode(cur.row, cur.col - 1))
			{
				node = m_Data.RowCol(cur.row, cur.col - 1);
				break;
			}
			if (_CheckDijNode(cur.row + 1, cur.col))
			{
				node = m_Data.RowCol(cur.row + 1, cur.col);
				break;
			}
			if (_CheckDijNode(cur.row, cur.col + 1))
			{
				node = m_Data.RowCol(cur.row, cur.col + 1);
				break;
			}
			if (_CheckDijNode(cur.row - 1, cur.col))
			{
				node = m_Data.RowCol(cur.row - 1, cur.col);
				break;
			}
			count++;
			if (count > 1000)
			{
				break;
			}
		}

		m_mapStoreDijkNode.Clear();
		m_qDijkNode.Clear();
		return node;
	}

	private bool _CheckDijNode(int x, int y)
	{
		PathFindNode node = m_Data.RowCol(x, y);
		if (node.m_bIsObstacle)
		{
			// The key x*100000+y is distinct for columns below 100000, so each blocked cell is
			// queued once.
			if (!m_mapStoreDijkNode.ContainsKey(x * 100000 + y))
			{
				DijkstraNode dij = new DijkstraNode(x, y);
				m_qDijkNode.Enqueue(dij);
				m_mapStoreDijkNode.Add(x * 100000 + y, dij);
			}
			return false;
		}
		return true;
	}

}
