/*
 * Collects colored line segments queued through AddLine and draws them with immediate-mode GL in
 * OnPostRender, which Unity calls after the camera this component sits on finishes rendering. Each
 * drawing pass empties the queue, so a line shows for one rendered frame unless it is queued
 * again. A lock on the list keeps queuing and drawing from interleaving. The shared material is
 * built once in Start, before any draw.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraLineMaker : MonoBehaviour {

	public struct LineInfo
	{
		public Vector3 m_Start;
		public Vector3 m_End;
		public Color m_Coolr;
	}

	/// <summary>
	/// Guarded by a lock in both AddLine and _ProcessGL.
	/// </summary>
	private List<LineInfo> m_LineList = new List<LineInfo>();
	static Material s_comMaterial = null;

	private static void _CreateMaterial()
	{
		if(s_comMaterial == null)
		{
			s_comMaterial = new Material( "Shader \"Lines/Colored Blended\" {SubShader { Pass {  Blend SrcAlpha OneMinusSrcAlpha  ZWrite Off Cull Off Fog { Mode Off }  BindChannels { Bind \"vertex\", vertex Bind \"color\", color }} } }");
			// HideAndDontSave keeps the generated material out of the hierarchy and unsaved, so it
			// survives scene loads.
			s_comMaterial.hideFlags = HideFlags.HideAndDontSave;

			s_comMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
		}
	}
	// Use this for initialization
	void Start () {
		_CreateMaterial();
	}

	// Update is called once per frame
	void Update () {

	}

	public void AddLine(Vector3 st, Vector3 ed, Color color)
	{
		LineInfo info = new LineInfo();
		info.m_Start = st;
		info.m_End = ed;
		info.m_Coolr = color;
		lock(m_LineList)
		{
			m_LineList.Add(info);
		}
	}

	private void _ProcessGL()
	{
		s_comMaterial.SetPass(0);
		GL.PushMatrix();
		GL.Begin(GL.LINES);
		lock (m_LineList) 
		{
			foreach(LineInfo line in m_LineList)
			{
				GL.Color(line.m_Coolr);
				GL.Vertex3(line.m_Start.x, line.m_Start.y, line.m_Start.z);
				GL.Vertex3(line.m_End.x, line.m_End.y, line.m_End.z);
			}
			// Clearing inside the same lock means no line queued during the loop is lost unseen.
			m_LineList.Clear();
		}

		GL.End();
		GL.PopMatrix();
	}

	void OnPostRender() 
	{ 
		_ProcessGL();
	}
}
