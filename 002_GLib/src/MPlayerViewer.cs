/*
 * Shows the player model in a shop-style viewer through this object's camera and lets a touch drag
 * spin it. When render textures are supported, the camera draws into an owned RenderTexture.
 * OnRenderImage filters each frame through m_mRenderTexture, and OnGUI draws the texture at
 * m_rScreenRect. Without render-texture support, the camera is instead set to draw straight over
 * the scene. Dragging turns the model within the ranges of yaw outside 20–205 degrees, and when
 * released it turns back to the nearest edge in the last drag direction.
 */
using UnityEngine;

public class MPlayerViewer : MonoBehaviour 
{
	/// <summary>
	/// Touch area, in unscaled GUI units, where a press starts a drag; its width also sets drag
	/// speed.
	/// </summary>
	public Rect AreaRect;

	public CMainPlayer m_PC;
	public bool m_bUseRenderTexture = false;
	public bool m_bSFX = false;
	public Material m_mRenderTexture;
	public Material m_mRTDefault;
	private RenderTexture m_pRT = null;
	private Vector2 m_MousePos;
	private bool m_bDrag = false;

	public int guiDepth = 1;
	public Rect m_rScreenRect = new Rect(0, 0, 800, 600);

	/// <summary>
	/// Last drag direction, true when the drag turned by a positive angle; _RotateToDefault keeps
	/// turning that way.
	/// </summary>
	private bool m_bDragDir = true;

	void OnDestroy()
	{
		UnityEngine.Object.Destroy(m_pRT);

		MRelease.ClearAllObjectPoint(this);
	}

	void Awake()
	{
		m_bUseRenderTexture = SystemInfo.supportsRenderTextures;
		if(m_bUseRenderTexture == false)
		{
			// Fallback without render textures: the camera shifts right, clears depth only and
			// uses orthographic size 0.42 so it draws over the existing frame.
			transform.localPosition = transform.localPosition + Vector3.right * 0.2f;
			GetComponent<Camera>().clearFlags = CameraClearFlags.Depth;
			GetComponent<Camera>().orthographicSize = 0.42f;
		}
	}

	void Start()
	{
		CreateRenderTexture();
	}

	void CreateRenderTexture()
	{
		if(m_bUseRenderTexture)
		{
			//渲染目标屏幕坐标
			m_rScreenRect.x = 282;
			m_rScreenRect.y = 64;
			if(CUICommon.Is960x640)
			{
				// On the 960x640 and 1136x640 layouts the y of 64 becomes 0 before NearScreen
				// adjusts the rect.
				m_rScreenRect.y += -64;
			}
			else
			if(CUICommon.Is1136x640)
			{
				m_rScreenRect.y += -64;
			}
			m_rScreenRect = CUICommon.NearScreen(m_rScreenRect);

			// Lite builds use 480x320 on the two wide layouts and 640x480 otherwise; all other
			// builds use 800x600 with a 16-bit depth buffer.
			if(CommonData.Lite)
			{
				if(CUICommon.Is960x640 || CUICommon.Is1136x640)
					m_pRT = new RenderTexture(480, 320, 16, RenderTextureFormat.ARGB32);
				else
					m_pRT = new RenderTexture(640, 480, 16, RenderTextureFormat.ARGB32);
			}
			else
			{
				if(CUICommon.Is960x640 || CUICommon.Is1136x640)
					m_pRT = new RenderTexture(800, 600, 16, RenderTextureFormat.ARGB32);
				else
					m_pRT = new RenderTexture(800, 600, 16, RenderTextureFormat.ARGB32);
			}
			GetComponent<Camera>().targetTexture = m_pRT;
			GetComponent<Camera>().allowHDR = false;
		}
	}

	public void SetPlayer(CMainPlayer pc)
	{
		m_PC = pc;
		m_PC.Rotate(20f);
	}

	public void SetSFXMaterial(string name)
	{
		m_mRenderTexture = (Material)Resources.Load("ScenePageData/ShopPage/SFXMaterial/" + name, typeof(Material));
		// A failed load falls back to m_mRTDefault, so OnRenderImage still has a material when
		// that default is set.
		if(!m_mRenderTexture)
			m_mRenderTexture = m_mRTDefault;
	}

	void Update()
	{
		if(m_PC == null)
			return;
		if(m_PC.ReadyUse)
		{
			if(MGameInput.IsTouchBegan())
				_MouseLeftDown();
			else if(MGameInput.IsTouchEnd())
				_MouseLeftUp();
			
			if(m_bDrag)
				_DragPlayer();
			else
				_RotateToDefault();
		}
	}

	void OnGUI()
	{
		GUI.matrix = CUICommon.GUIMatrix;

		if(m_bUseRenderTexture)
		{
			GUI.depth = guiDepth;

			if(CUICommon.Is960x640 || CUICommon.Is1136x640)
			{
				GUI.DrawTexture(m_rScreenRect, GetComponent<Camera>().targetTexture);
			}
			else
			{
				Rect rect = m_rScreenRect;
				// With both factors at 1, the computed rect equals m_rScreenRect.
				float f = 1;
				float fwidth = 1;
				rect.x -= (rect.width*f - rect.width)*0.5f;
				rect.y -= (rect.height*fwidth - rect.height);
				rect.width *= f;
				rect.height *= fwidth;
				RenderTexture rt = GetComponent<Camera>().targetTexture;
				// A null target texture on a repaint queues CreateRenderTexture for the next
				// frame.
				if(rt)
				{
					GUI.DrawTexture(rect, rt);
				}
				else if(Event.current.type == EventType.Repaint)
				{	// For some weird reason, when builded on the new release Unity v2.5.1f3
					// When a scene loaded do not draw any Render Text, GetComponent<Camera>().targetTexture is null
					// at the first frame after the scene loaded, after one frame after the scene loaded, the targetTexture
					// is not null, try to Draw it.
					CDaemon.CallAfterOneFrame(CreateRenderTexture);
				}
			}
		}
	}

	void OnRenderImage(RenderTexture source,RenderTexture dest)
	{
		if(m_bUseRenderTexture)
		{
			// The material's _MainTex is set to the camera frame before the blit through pass 0.
			m_mRenderTexture.SetTexture("_MainTex", source);
			Graphics.Blit(source, dest, m_mRenderTexture, 0);
		}
	}

	void _MouseLeftDown()
	{
		m_MousePos = MGameInput.Position;

		// The touch only counts when it falls inside AreaRect after CUICommon scaling.
		if(CUICommon.Scale(AreaRect).Contains(m_MousePos))
			m_bDrag = true;
	}

	void _MouseLeftUp()
	{
		m_bDrag = false;
	}
	
	void _DragPlayer()
	{
		float x = MGameInput.DeltaPosition.x;
		// Horizontal drag maps to degrees as -dx·180/AreaRect.width, clamped to ±360; with width
		// 360, dx = -10 gives 5 degrees.
		float f = Mathf.Clamp(-x * 180 / AreaRect.width, -360f, 360f);
		if(f != 0)
		{
			m_PC.Rotate(f);
			// If the turn lands inside the 20–205 band, the code passes the gap to the edge it
			// came from: yaw 23 after a positive turn gives Rotate(-3), and a negative turn uses
			// 205 minus yaw.
			if(m_PC.FaceDegree.y > 20f && m_PC.FaceDegree.y < 205f)
			{
				if(f > 0)
					m_PC.Rotate(20f - m_PC.FaceDegree.y);
				else if(f < 0)
					m_PC.Rotate(205f - m_PC.FaceDegree.y);
			}

			if(f > 0)
				m_bDragDir = true;
			else
				m_bDragDir = false;
		}

		m_MousePos = MGameInput.Position;
	}

	void _RotateToDefault()
	{
		// Runs only while yaw is below 20 or above 205, turning 100 degrees per second; at
		// deltaTime 0.02 that is 2 degrees per frame.
		if(m_PC.FaceDegree.y < 20f || m_PC.FaceDegree.y > 205f)
		{
			float f = 0;
			if(m_bDragDir)
			{
				f = Time.deltaTime * 100;
				m_PC.Rotate(f);
			}
			else
			{
				f = Time.deltaTime * -100;
				m_PC.Rotate(f);
			}
			// Entering the band snaps to 20 or 205 the same way as dragging, which stops further
			// turning.
			if(m_PC.FaceDegree.y > 20f && m_PC.FaceDegree.y < 205f)
			{
				if(f > 0)
					m_PC.Rotate(20f - m_PC.FaceDegree.y);
				else if(f < 0)
					m_PC.Rotate(205f - m_PC.FaceDegree.y);
			}
		}
	}
}
