/*
 * Draws a radar texture at the screen border pointing toward this object while it is off screen.
 * Start enables it when the object's screen point lies outside the screen, and OnBecameVisible and
 * OnBecameInvisible switch it afterwards. Update intersects the segment from the screen centre to
 * the object's screen point with the four screen edges in turn; the first hit is flipped into GUI
 * coordinates and clamped so the whole texture stays on screen.
 */
using UnityEngine;

public class HUDTargetRadar : MonoBehaviour {
	public Texture radarTexture;
	private bool bEnable;
	
	private Camera cameraMain;
	private Vector2 vCenterPos;
	private Vector2 vCrossPos;
	private Vector2 vP0;
	private Vector2 vP1;
	private Vector2 vP2;
	private Vector2 vP3;
	
	private Rect rRadarPos;
	/// <summary>
	/// Largest top-left position that keeps the texture inside the screen.
	/// </summary>
	private int iRadarMaxX;
	private int iRadarMaxY;
	
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	void Start()
	{
		GameObject pObj = GameObject.FindGameObjectWithTag("MainCamera");
		if(pObj)
		{
			cameraMain = pObj.GetComponent<Camera>();
			Rect rScreen = new Rect(0,0,Screen.width,Screen.height);
			Vector3 vS = cameraMain.WorldToScreenPoint(this.transform.position);
			if(!rScreen.Contains(vS))
				bEnable = true;
		}
		
		if(radarTexture)
		{
			rRadarPos.width = radarTexture.width;
			rRadarPos.height = radarTexture.height;
			iRadarMaxX = Screen.width - (int)rRadarPos.width;
			iRadarMaxY = Screen.height - (int)rRadarPos.height;
		}
		
		vCenterPos.x = Screen.width/2;
		vCenterPos.y = Screen.height/2;
		vP0.x = 0;				vP0.y = 0;
		vP1.x = 0;				vP1.y = Screen.height;
		vP2.x = Screen.width;	vP2.y = Screen.height;
		vP3.x = Screen.width;	vP3.y = 0;
	}
	
	void Update()
	{
		if(!bEnable)
			return;
		Vector3 v = cameraMain.WorldToScreenPoint(this.transform.position);
		vCrossPos = Intersection(vCenterPos,v,vP0,vP1);
		// Vector2.zero means no crossing, so each edge is tried until one is hit.
		if(vCrossPos!=Vector2.zero)
		{
			rRadarPos.x = Mathf.Clamp(vCrossPos.x,0,iRadarMaxX);
			// Screen points grow upward and GUI points downward, so y is flipped.
			rRadarPos.y = Mathf.Clamp(Screen.height-vCrossPos.y,0,iRadarMaxY);
			return;
		}
		vCrossPos = Intersection(vCenterPos,v,vP1,vP2);
		if(vCrossPos!=Vector2.zero)
		{
			rRadarPos.x = Mathf.Clamp(vCrossPos.x,0,iRadarMaxX);
			rRadarPos.y = Mathf.Clamp(Screen.height-vCrossPos.y,0,iRadarMaxY);
			return;
		}
		vCrossPos = Intersection(vCenterPos,v,vP2,vP3);
		if(vCrossPos!=Vector2.zero)
		{
			rRadarPos.x = Mathf.Clamp(vCrossPos.x,0,iRadarMaxX);
			rRadarPos.y = Mathf.Clamp(Screen.height-vCrossPos.y,0,iRadarMaxY);
			return;
		}
		vCrossPos = Intersection(vCenterPos,v,vP3,vP0);
		if(vCrossPos!=Vector2.zero)
		{
			rRadarPos.x = Mathf.Clamp(vCrossPos.x,0,iRadarMaxX);
			rRadarPos.y = Mathf.Clamp(Screen.height-vCrossPos.y,0,iRadarMaxY);
			return;
		}
	}
	
	void OnGUI()
	{
		if(!HUDController.hideHud && bEnable)
			GUI.DrawTexture(rRadarPos,radarTexture);
	}
	
	void OnBecameVisible()
	{
		bEnable = false;
	}
	
	void OnBecameInvisible()
	{
		if(cameraMain)
			bEnable = true;
	}
	float Cross(Vector2 v1,Vector2 v2)
	{
		return v1.x*v2.y - v1.y*v2.x;
	}
	/// <summary>
	/// Segment intersection by cross products, with c1 made positive so c2/c1 and c3/c1 are the
	/// positions along each segment and must both lie in [0, 1]. Example: centre (400,300), target
	/// (1000,300), edge (800,600)-(800,0) gives c1 = 360000 and c2 = 240000, so the hit is
	/// (400,300) + (600,0)·(2/3) = (800,300). Parallel segments (c1 = 0) return zero.
	/// </summary>
	Vector2 Intersection(Vector2 p1,Vector2 p2,Vector2 p3,Vector2 p4)
	{
		Vector2 v1 = p2 - p1;
		Vector2 v2 = p3 - p1;
		Vector2 v3 = p4 - p3;
		
		float c1 = Cross(v1,v3);
		float c2 = Cross(v2,v3);
		float c3 = Cross(v2,v1);
		
		if(c1<0)
		{
			c1 = -c1;
			c2 = -c2;
			c3 = -c3;
		}
		
		Vector2 res = Vector2.zero;
		if(c1!=0 && c2>=0 && c2<=c1 && c3>=0 && c3<=c1)
		{
			res = p1 + v1*(c2/c1);
		}
		return res;
	}
}
