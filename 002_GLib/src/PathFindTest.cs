/*
 * A scene component that builds grid data by scanning under its own GameObject and exposes that
 * data for path machines, obstacle checks and debug drawing. InitPathFindMachine hands the shared
 * data to a machine, so it belongs after Start or RescanPathFind has run. PathFinderNull overrides
 * every virtual member as a no-op, with CheckObstacle always false.
 */
using System.Collections.Generic;
using UnityEngine;


public class PathFinder : MonoBehaviour
{
	public bool m_bIsDrawGrid				= false;
	public bool	m_bIsDrawObstacle			= false;
	public float m_DrawHeight;
	public Color m_GridColor				= Color.red;
	public Color m_ObstacleColor			= Color.black;
	public string m_strScanObjName;
	public string m_strCameraName;

	private CameraLineMaker					m_comCameraLineMaker;
	private PathFindGridScanner				m_GridScanner				= new PathFindGridScanner();
	private PathFindData					m_PathFindData				= new PathFindData();
	private PathFindMachine					m_Machine					= new PathFindMachine();
	
	private void _GetCameraLineMaker()
	{
		// The camera lookup is retried on each call until a CameraLineMaker is found.
		if (m_comCameraLineMaker == null)
		{
			GameObject go = GameObject.Find(m_strCameraName);
			if( go == null )
			{
				return ;
			}
			m_comCameraLineMaker = go.GetComponent("CameraLineMaker") as CameraLineMaker;
			if (m_comCameraLineMaker == null)
			{
				Debug.Log("_GetCameraLineMaker FAILED");
			}

		}
	}

	public virtual void InitPathFindMachine(PathFindMachine machine)
	{
		machine.Init(m_PathFindData);
	}

	void Start()
	{
		_GetCameraLineMaker();
		m_GridScanner.Init(gameObject, m_strScanObjName);
		m_PathFindData.Init(m_GridScanner);
	}

	public virtual void RescanPathFind()
	{
		_GetCameraLineMaker();
		m_GridScanner.Init(gameObject, m_strScanObjName);
		m_PathFindData.Init(m_GridScanner);
	}

	public virtual bool CheckObstacle(Vector3 pos)
	{
		return m_PathFindData.CheckObstacle(pos);
	}

	public virtual void RemoveObstacle(GameObject obj)
	{
		// The scanner returns the grid cells the object covers; these are cleared as obstacles,
		// then the list is emptied.
		List<int> list = m_GridScanner.CalObstacleGrid(obj);
		m_PathFindData.RemoveObstacle(list);
		list.Clear();
	}

	void Update()
	{
		if( m_bIsDrawGrid == true )
		{
			// The grid is drawn over a fixed area from -10 to 10 on both axes.
			m_PathFindData.DrawGrid(
				m_comCameraLineMaker, 
				new Rect(-10f,-10f,20f,20f), 
				m_PathFindData.SizeX, 
				m_PathFindData.SizeY, 
				m_DrawHeight, 
				m_GridColor);
		}

		if( m_bIsDrawObstacle == true )
		{
			m_PathFindData.DrawObstacle(m_comCameraLineMaker, m_DrawHeight, m_ObstacleColor);
		}
	}

}

public class PathFinderNull : PathFinder
{
	public override void InitPathFindMachine(PathFindMachine machine)
	{
	}
	
	public override void RescanPathFind()
	{
	}
	
	public override bool CheckObstacle(Vector3 pos)
	{
		return false;
	}
	
	public override void RemoveObstacle(GameObject obj)
	{
	}

}
