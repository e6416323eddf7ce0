/*
 * Scales an immediate-mode GUI laid out on a fixed 1024x768 canvas to the real screen, and offers
 * drawing, font and texture helpers around it. The vScale and GUIMatrix getters compute and cache
 * the scale and the centring translation. The first matrix computation also creates a persistent
 * object whose GUI callback draws side masks and edge artwork and records the screen size that
 * IsResolutionChanged compares against, so after a resize the caches are rebuilt on every access
 * until that callback runs. Fonts, dynamic text textures and common textures are loaded lazily
 * from Resources and cached in static maps, while the Replace family swaps fonts and textures in
 * skins, styles or the public fields of any object for language-specific versions found by path.
 * Several draw calls share static scratch rects, vectors and colours.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class CUICommon {
	//--------------------------------------------------------
	private static Vector2 m_vBase = new Vector2(1024.0f,768.0f);
	/// <summary>
	/// Alternative canvas height used only for the scale factor on screens wider than 4:3, so such
	/// screens fit 640 canvas units to their short side.
	/// </summary>
	private static Vector2 m_vBaseCore = new Vector2(960.0f,640.0f);
	/// <summary>
	/// Constants repeating m_vBase; changing one without the other makes them disagree.
	/// </summary>
	public const float SCREEN_WIDTH = 1024.0f;		// m_vBase
	public const float SCREEN_HEIGHT = 768.0f;
	/// <summary>
	/// Caches for vScale and GUIMatrix; zero means not computed yet.
	/// </summary>
	private static Vector3 m_vScale = Vector3.zero;
	private static Matrix4x4 m_GUIMatrix = Matrix4x4.zero;

	/// <summary>
	/// Lazily loaded by the matching properties below.
	/// </summary>
	private static Texture m_whiteTexture;
	private static Texture m_blackTexture;
    private static Texture m_translucentTexture;
    private static Texture2D m_transparentTexture;
    private static Texture2D m_iPhone5SideTexture;
    private static Material m_textMaterial = null;

    /// <summary>
    /// Scratch values shared by the draw helpers. The Rect those helpers return is a copy of
    /// m_rTempRect as it stood at return, which on a skipped draw is whatever the previous call
    /// left.
    /// </summary>
    private static Rect m_rTempRect = new Rect(0, 0, 0, 0);
    private static Vector2 m_vTempVector2 = new Vector2(0, 0);
    private static Color m_tempColor = Color.black;

    /// <summary>
    /// Font cache keyed by the resolved name after language substitution; dynamic text textures
    /// keyed by text, font, size, power-of-two dimensions and alignment. ClearFonts empties both.
    /// </summary>
    private static Dictionary<string, Font> m_mapFonts = new Dictionary<string, Font>();
    private static Dictionary<string, Texture> m_mapDynamicFontTextures = new Dictionary<string, Texture>();
    private static int m_iWindowID = 0;

    /// <summary>
    /// When false the letterbox callback skips the left and right black bars but still draws the
    /// edge artwork.
    /// </summary>
    private static bool m_bSideMask = true;

    /// <summary>
    /// Screen size last recorded by the letterbox callback.
    /// </summary>
    private static float ScreenWidth = Screen.width;
    private static float ScreenHeight = Screen.height;

    /// <summary>
    /// When false the letterbox callback draws nothing at all; the alpha is the mask opacity passed
    /// to DrawMask.
    /// </summary>
    private static bool m_bEnbableLetterBox = true;
    private static float m_fLetterBoxAlpha = 1.0f;
    /// <summary>
    /// Created by the first GUIMatrix computation and kept across scene loads.
    /// </summary>
    private static CUIFadeInOut m_letterBox = null;
    private static GameObject m_letterBoxObj = null;

    /// <summary>
    /// Also true before the letterbox callback has ever run if the screen changed since class
    /// initialisation.
    /// </summary>
    public static bool IsResolutionChanged()
    {
        return (ScreenWidth != Screen.width || ScreenHeight != Screen.height);
    }

    // Properties ---------------------------------------------
    public static int iWindowID{
        // Pre-increment, so the first call returns 1 and each call yields a new id.
        get { return ++m_iWindowID; }
    }

	public static float BaseX {
		get {return m_vBase.x;}
	}
	public static float BaseY {
		get {return m_vBase.y;}
	}
	public static float BaseCoreX {
		get {return m_vBaseCore.x;}
	}
	public static float BaseCoreY {
		get {return m_vBaseCore.y;}
	}
	/// <summary>
	/// Translation part of GUIMatrix, in screen pixels; it is negative when the scaled canvas
	/// overflows the screen.
	/// </summary>
	public static float OffsetX {
		get {return GUIMatrix.m03;}
	}
	public static float OffsetY {
		get {return GUIMatrix.m13;}
	}
	public static float ScaleX {
		get {return vScale.x;}
	}
	public static float ScaleY {
		get {return vScale.y;}
	}
	/// <summary>
	/// On the two matched iPhone sizes the offset is negative, so the drawable area grows beyond
	/// the canvas; at 960x640 OffsetX is -32 and OffsetY is -64, giving 1056 by 832. Elsewhere the
	/// canvas size is returned unchanged.
	/// </summary>
	public static float width {
		get {return Is960x640 || Is1136x640 ? BaseX + Math.Abs(OffsetX) : BaseX; }
	}
	public static float height {
		get {return Is960x640 || Is1136x640 ? BaseY + Math.Abs(OffsetY) : BaseY; }
	}
	/// <summary>
	/// Matches only the iPhone player at exactly this landscape size; the same resolution on
	/// another platform takes the general scaling path.
	/// </summary>
	public static bool Is960x640 {
		get {return Application.platform == RuntimePlatform.IPhonePlayer && Screen.width == 960 && Screen.height == 640;}
	}
	public static bool Is1024x768 {
		get {return Application.platform == RuntimePlatform.IPhonePlayer && Screen.width == 1024 && Screen.height == 768;}
	}
    public static bool Is1136x640
    {
        get { return Application.platform == RuntimePlatform.IPhonePlayer && Screen.width == 1136 && Screen.height == 640; }
    }
    public static bool IsDrawSideMask
    {
        get { return m_bSideMask; }
        set { m_bSideMask = value; }
    }
	public static Vector3 vScale {
		get {
            // Recomputed when never computed or when the screen size no longer matches the size
            // recorded by the letterbox callback.
            if (m_vScale != Vector3.zero && !IsResolutionChanged()) return m_vScale;

			// These iPhone sizes draw the canvas unscaled; GUIMatrix only shifts it.
			if (Is960x640 || Is1136x640) {
                m_vScale = Vector3.one;
			} else {
				float fWidth;
                // Short screen side over 768 canvas units. Example 2048x1536: the ratio 0.75 is
                // not below 0.75, so factor = 1536 / 768 = 2.
                float factor = Math.Min(Screen.width, Screen.height) / BaseY;
                // Screens wider than 4:3 fit 640 canvas units to the short side instead. Example
                // 1920x1080: 1080/1920 = 0.5625, so factor = 1080 / 640 = 1.6875, used for x and y
                // with z kept at 1.
                if ((float)Screen.height / Screen.width < 0.75f)
                {
                    factor = Math.Min(Screen.width, Screen.height) / BaseCoreY;
                }
				fWidth = factor;
				m_vScale = new Vector3(fWidth,fWidth,1);
			}

			return m_vScale;
		}
	}

    // 打开或关闭黑边渲染
    public static void EnableLetterBox(bool b)
    {
        // Switching either way also resets the fade to fully opaque.
        m_bEnbableLetterBox = b;
        m_fLetterBoxAlpha = 1.0f;
    }

    // 设置黑边渐变系数
    public static void SetLetterBoxAlphs(float alpha)
    {
        // DrawMask clamps this to 0..1 and multiplies it by the current GUI alpha.
        m_fLetterBoxAlpha = alpha;
    }

	public static Matrix4x4 GUIMatrix {
		get {
            Vector3 pos = Vector3.zero;
			// Same staleness rule as vScale; the letterbox setup below runs only on a recompute,
			// and only while m_letterBox is null.
			if (m_GUIMatrix != Matrix4x4.zero && !IsResolutionChanged()) return m_GUIMatrix;

			if (Is960x640 || Is1136x640) {

				// Centres the unscaled canvas; at 960x640 this gives (-32,-64), so 32 canvas units
				// on each side and 64 top and bottom lie off screen.
				pos = new Vector3((Screen.width - BaseX) / 2,(Screen.height - BaseY) / 2,0);
				m_GUIMatrix = Matrix4x4.TRS(pos,Quaternion.identity,Vector3.one);
			} else {

                // x is centred against the long side and y against the short side, whichever way
                // the screen is held. Example 1920x1080 at scale 1.6875: x = (1920 - 1728) / 2 =
                // 96 and y = (1080 - 1296) / 2 = -108, so the canvas is centred with its top and
                // bottom cropped.
                int longSide = Math.Max(Screen.width, Screen.height);
                int shortSide = Math.Min(Screen.width, Screen.height);

				pos = new Vector3((longSide - BaseX * ScaleX) / 2,(shortSide - BaseY * ScaleY) / 2,0);
                m_GUIMatrix = Matrix4x4.TRS(pos, Quaternion.identity, vScale);
			}

            if (m_letterBox == null)
            {
                // The object is created once and survives scene loads; if only the component is
                // missing, a new one is added to the existing object.
                if (m_letterBoxObj == null)
                {
                    m_letterBoxObj = new GameObject("LetterBoxObj");
                    GameObject.DontDestroyOnLoad(m_letterBoxObj);                    
                }
                m_letterBox = m_letterBoxObj.AddComponent<CUIFadeInOut>();
                m_letterBox.Show();
                // Callback handed to the component. It uses a very low GUI.depth, which Unity
                // draws in front of GUI with higher depth, and applies GUIMatrix so the rectangles
                // below are in canvas units.
                m_letterBox.m_fnOnGUI = delegate(float fFadeFactor)
                {
                    if (!m_bEnbableLetterBox) return;

                    GUI.depth = int.MinValue + 4;
                    GUI.matrix = GUIMatrix;
                    // The bars span from the screen edge to the canvas edge; OffsetX / ScaleX
                    // turns the pixel offset into canvas units, e.g. 96 / 1.6875 ≈ 56.9 at
                    // 1920x1080.
                    if (m_bSideMask)
                    {
                        // 左侧黑边
                        DrawMask(new Rect(-OffsetX / ScaleX, 0, OffsetX / ScaleX, height), m_fLetterBoxAlpha);
                        // 右侧黑边
                        DrawMask(new Rect(width, 0, OffsetX / ScaleX, height), m_fLetterBoxAlpha);
                    }
                    // The artwork is raised by half its height beyond 640 and by OffsetY. The left
                    // copy spans from 20 minus its width to 20, and the right copy, drawn with
                    // negative width so it appears mirrored, spans from BaseX - 20 to BaseX plus
                    // its width - 20, so each overlaps the canvas by 20 units.
                    if (Is1136x640)
                    {
                        // iPhone5横屏 两边额外多出来的游戏模型贴图挡住
                        int iTargetWidth = iPhone5SideTexture.width;
                        int iCutY = (iPhone5SideTexture.height - 640) / 2;
                        GUI.DrawTexture(new Rect(-iTargetWidth + 20, -iCutY - OffsetY, iPhone5SideTexture.width, iPhone5SideTexture.height), iPhone5SideTexture);
                        GUI.DrawTexture(new Rect(BaseX + iTargetWidth - 20, -iCutY - OffsetY, -iPhone5SideTexture.width, iPhone5SideTexture.height), iPhone5SideTexture);
                    }
                    else
                    {
                        // 电脑 横竖屏 两边额外多出来的游戏模型贴图挡住
                        int iTargetWidth = iPhone5SideTexture.width;
                        int iCutY = (iPhone5SideTexture.height - 640) / 2;
                        GUI.DrawTexture(new Rect(-iTargetWidth + 20, -iCutY - OffsetY, iPhone5SideTexture.width, iPhone5SideTexture.height), iPhone5SideTexture);
                        GUI.DrawTexture(new Rect(BaseX + iTargetWidth - 20, -iCutY - OffsetY, -iPhone5SideTexture.width, iPhone5SideTexture.height), iPhone5SideTexture);
                    }
                    // These assignments are the only place the recorded size changes.
                    ScreenWidth = Screen.width;
                    ScreenHeight = Screen.height;
                };
            }

			return m_GUIMatrix;
		}
	}
	
	// Functions ----------------------------------------------

	// 缩放Texture类型参数 用于GUITexture的缩放
	private static Dictionary<GUITexture, Rect> orgTextureRects = null;
	/// <summary>
	/// Scales a GUITexture's pixelInset by the current scale, with no offset. The first call
	/// creates the map of original insets, clears it on each level load, and registers a
	/// CDaemon.WhileCall whose condition returns true and whose action, when the screen size
	/// differs from the last one it handled, restores each live texture's original inset and scales
	/// it again. Only the first inset seen for a texture is stored, so a second direct call on the
	/// same texture scales its already scaled inset again.
	/// </summary>
	public static void Scale(GUITexture guiTexture)
	{
		if(orgTextureRects == null)
		{
			orgTextureRects = new Dictionary<GUITexture, Rect>();

			// Captured and updated by the closure below, so it holds the size last handled by the
			// resize action.
			Vector2 screen = new Vector2(Screen.width, Screen.height);
			CDaemon.onLevelWasLoaded += delegate()
			{
				orgTextureRects.Clear();
			};
			CDaemon.WhileCall(delegate()
			{
				return true;
			}, delegate()
			{
				if(screen.x != Screen.width || screen.y != Screen.height)
				{
					screen = new Vector2(Screen.width, Screen.height);
					
					foreach(KeyValuePair<GUITexture, Rect> pair in orgTextureRects)
					{
						// Unity's object truth test skips textures destroyed since registration,
						// whose entries stay until the next level load. Scale finds the key
						// already present, so the map is not modified during the loop.
						if(pair.Key)
						{
							pair.Key.pixelInset = pair.Value;
							Scale(pair.Key);
						}
					}
				}
			});
		}
		if(guiTexture != null)
		{
			Rect r = guiTexture.pixelInset;
			if(!orgTextureRects.ContainsKey(guiTexture))
			{
				orgTextureRects[guiTexture] = r;
			}

			r.x *= ScaleX;
			r.y *= ScaleY;
			r.width *= ScaleX;
			r.height *= ScaleY;
			guiTexture.pixelInset = r;
		}
	}
	// 缩放Rect类型参数
	public static Rect Scale(Rect r)
	{
   		// Maps a canvas rect to screen pixels, the same transform GUIMatrix applies. Example at
   		// 1920x1080: x 100 becomes 100 * 1.6875 + 96 = 264.75, and width 200 becomes 337.5.
   		r.x = r.x * ScaleX + OffsetX;		
  		r.y = r.y * ScaleY + OffsetY;
  		r.width = r.width * ScaleX;
  		r.height = r.height * ScaleY;

		return r;
  	} 
	// 将一个世界坐标转换为GUI坐标
	public static Vector2 WorldToGUIPoint(Vector3 pos,Camera camera)
	{
    	// Screen points have their origin at the bottom and GUI points at the top, hence the flip;
    	// ScreenToGUIPoint then undoes the current GUI.matrix, so the result is in canvas units
    	// while GUIMatrix is active.
    	pos = camera.WorldToScreenPoint(pos);
    	m_vTempVector2.x = pos.x; m_vTempVector2.y = Screen.height - pos.y;
    	return GUIUtility.ScreenToGUIPoint(m_vTempVector2);
	}
	// 控制
	public static Rect NearScreen(Rect r)
	{
		return NearScreen(r,false);
	}
	public static Rect NearScreen(Rect r,bool bForce)
	{
		// Unless forced, this acts only on the matched iPhone sizes and pulls a rect toward the
		// canvas centre by up to 32 units horizontally and 64 vertically. The left half scales by
		// x and the right half by xMax. Examples: x 0 moves +32 and x 256 moves +16; x 800 with
		// width 100 (xMax 900) moves by -32 * 388 / 512 = -24.25. A rect starting exactly at 512
		// or 384 stays on that axis.
		if (Is960x640 || Is1136x640 || bForce) {
			if (r.x < 512)
				r.x += 32 * (1 - r.x / 512);
			else if (r.x > 512)
				r.x -= 32 * (r.xMax - 512) / 512;
			
			if (r.y < 384)
				r.y += 64 * (1 - r.y / 384);
			else if (r.y > 384)
				r.y -= 64 * (r.yMax - 384) / 384;
		}

		return r;
	}

	// 资源 --------------------------------------------------
	public static Texture whiteTexture {
		get {
			// Unity's overloaded null check also catches a destroyed asset, which is then loaded
			// again; the other texture getters follow the same pattern.
			if (m_whiteTexture == null)
				m_whiteTexture = Resources.Load("Common/white",typeof(Texture)) as Texture;
			return m_whiteTexture;
		}
	}
	public static Texture blackTexture {
		get {
			if (m_blackTexture == null)
				m_blackTexture = Resources.Load("Common/black",typeof(Texture)) as Texture;
			return m_blackTexture;
		}
	}
    public static Texture translucentTexture
    {
        get
        {
            if (m_translucentTexture == null)
                m_translucentTexture = Resources.Load("Common/alpha_50", typeof(Texture)) as Texture;
            return m_translucentTexture;

        }
    }
    public static Texture2D transparentTexture
    {
        get
        {
            if(m_transparentTexture == null)
                m_transparentTexture = Resources.Load("Common/alpha_0") as Texture2D;            
            return m_transparentTexture;
        }
    }
    public static Texture2D iPhone5SideTexture
    {
        get 
        {
            if (m_iPhone5SideTexture == null)
                m_iPhone5SideTexture = Resources.Load("Common/k06_0429p1") as Texture2D;
            return m_iPhone5SideTexture;
        }
    }
	public static Material textMaterial
    {
		get {
			// Implicit bool is Unity's alive check, so a destroyed material is reloaded; a failed
			// load leaves null and is retried on the next access.
			if (m_textMaterial) 
            {
				return m_textMaterial;
			} else {
				m_textMaterial = Resources.Load("Common/TextMaterial") as Material;
				return m_textMaterial;
			}
		}
	}
    public static Texture GetDynamicFontTexture(string sText, string sFont, int iFontSize, int iWidth, int iHeight, TextAlignment align)
    {
        // Dimensions are rounded up to powers of two before the key is built, so 100 and 120 both
        // become 128 and share a cache entry.
        iWidth = Mathf.NextPowerOfTwo(iWidth);
        iHeight = Mathf.NextPowerOfTwo(iHeight);        
        string sKey = string.Join("_",new string[]{sText, sFont, iFontSize.ToString(), iWidth.ToString(), iHeight.ToString(), align.ToString()});
        if (!m_mapDynamicFontTextures.ContainsKey(sKey))
        {
            Texture2D texture = new Texture2D(iWidth, iHeight, TextureFormat.RGBA32, false);
            // The native renderer writes into the texture through its native pointer. On failure
            // the texture is destroyed and nothing is cached, so this returns null and the same
            // request is attempted again on the next call.
            if (ServerInterface.RenderDynamicFontTexture(texture.GetNativeTexturePtr().ToInt32(), sText, sFont, iFontSize, iWidth, iHeight, align))
            {
                m_mapDynamicFontTextures.Add(sKey, texture);
            }
            else
            {
                GameObject.Destroy(texture);
            }
        }
        return m_mapDynamicFontTextures.ContainsKey(sKey) ? m_mapDynamicFontTextures[sKey] : null;
    }
    public static Texture GetDynamicFontTexture(string sText, string sFont, int iFontSize, int iWidth, int iHeight)
    {
        return GetDynamicFontTexture(sText, sFont, iFontSize, iWidth, iHeight, TextAlignment.Left);
    }

	public static Font GetFont(string sFont)
    {
        // Names follow first_second[_third]. Unless the second part is ENG, it is replaced with
        // the current language. The third part is kept only if, after trimming underscores and the
        // letters i and b from its ends, it converts to a positive integer; a part that doesn't
        // convert makes Convert.ToInt32 throw. With current language X: 0_lang_1 becomes 0_X_1,
        // 0_lang_0 becomes 0_X, and 0_ENG_1 is unchanged.
        string[] sFonts = sFont.Split('_');
        if (sFonts.Length > 1 && sFonts[1] != "ENG")
        {
            string sOri = string.Empty;
            int iOri = 0;
            if(sFonts.Length > 2)
            {
                sOri = sFonts[2];
                if (sOri.Length > 0)
                    iOri = System.Convert.ToInt32(sFonts[2].Trim(new char[]{'_','i','b'}));
            }

            if (iOri <= 0)
                sOri = string.Empty;

            if(sOri.Length > 0)
                sFont = sFonts[0] + "_" + MutiLanguage.GetCurLanguage() + "_" + sOri;
            else
                sFont = sFonts[0] + "_" + MutiLanguage.GetCurLanguage();            
        }
		// A font that fails to load isn't cached, so each request for it goes to Resources again.
		if (m_mapFonts.ContainsKey(sFont))
        {
			return m_mapFonts[sFont];
		}
		Font font = Resources.Load("Font/" + sFont,typeof(Font)) as Font;
		if (font != null)
        {
			m_mapFonts.Add(sFont,font);
		}
		return font;
	}
    public static void ClearFonts()
    {
        // Only drops the references; textures created by GetDynamicFontTexture are not destroyed
        // here.
        m_mapFonts.Clear();
        m_mapDynamicFontTextures.Clear();
    }

	/// <summary>
	/// Draws only during Repaint; on other events it returns the shared rect left by the previous
	/// call. A shadow copy offset by 2 is drawn black at 80% of the current alpha, then the main
	/// copy is tinted by color times the current GUI colour, with textMaterial given the same tint
	/// and reset to white after. GUI.color is restored, and the returned rect is the main copy at
	/// the texture's native size.
	/// </summary>
	public static Rect DrawFontTexture(Texture t, Vector2 v, Color color) {
		if (Event.current.type.Equals(EventType.Repaint)) {
			if(t)
			{
				MProfile.Begin("CUICommon:DrawFontTexture");

				m_rTempRect.x = v.x+2;
				m_rTempRect.y = v.y+2;
				m_rTempRect.width = t.width;
				m_rTempRect.height = t.height;
				Color transbackup = GUI.color;
				m_tempColor = Color.black;
				m_tempColor.a = transbackup.a * 0.8f;
				GUI.color = m_tempColor;
				GUI.DrawTexture(m_rTempRect, t);
				GUI.color = color * transbackup;
				m_rTempRect.x = v.x;
				m_rTempRect.y = v.y;
				textMaterial.color = color * GUI.color;
				GUI.DrawTexture(m_rTempRect, t);
				GUI.color = transbackup;
				textMaterial.color = Color.white;
				
				MProfile.End("CUICommon:DrawFontTexture");
			}
		}
		return m_rTempRect;
	}
	public static Rect DrawFontTexture(Texture t, Vector2 v) {
        return DrawFontTexture(t, v, Color.white);
	}
    public static Rect DrawFontTexture(Texture t, float x, float y, Color color)
    {
		m_vTempVector2.x = x;
		m_vTempVector2.y = y;
        return DrawFontTexture(t, m_vTempVector2, color);
	}
	public static Rect DrawFontTexture(Texture t, float x, float y) {
		return DrawFontTexture(t, x, y, Color.white);
	}

	public static Rect DrawTexture(Texture t, Vector2 v) {
		if (t) {
			m_rTempRect.x = v.x;
			m_rTempRect.y = v.y;
			m_rTempRect.width = t.width;
			m_rTempRect.height = t.height;
			GUI.DrawTexture(m_rTempRect, t);
		}
        return m_rTempRect;
	}
	public static Rect DrawTexture(Texture t, Vector2 v, float scale) {
		return DrawTexture (t, v, scale, true);
	}
	/// <summary>
	/// Sizes the rect by scale and, with bCenter, centres it within the unscaled texture size: a
	/// 100x50 texture at scale 0.5 at (0,0) draws 50x25 at (25,12.5). With a null texture nothing
	/// is drawn and the previous shared rect is returned.
	/// </summary>
	public static Rect DrawTexture(Texture t, Vector2 v, float scale, bool bCenter) {
		if (t) {
			m_rTempRect.width = t.width * scale;
			m_rTempRect.height = t.height * scale;
			m_rTempRect.x = v.x;
			m_rTempRect.y = v.y;
			if (bCenter)
			{
				m_rTempRect.x += (t.width - m_rTempRect.width) / 2;
				m_rTempRect.y += (t.height - m_rTempRect.height) / 2;
			}
			GUI.DrawTexture(m_rTempRect, t);
		}
		
        return m_rTempRect;
	}
	/// <summary>
	/// Like the overload above, but it centres within vSize rather than the texture's own size, so
	/// the texture is stretched to vSize times scale.
	/// </summary>
	public static Rect DrawTexture(Texture t, Vector2 vPos, Vector2 vSize, float scale, bool bCenter) {
		if (t) {
			m_rTempRect.width = vSize.x * scale;
			m_rTempRect.height = vSize.y * scale;
			m_rTempRect.x = vPos.x;
			m_rTempRect.y = vPos.y;
			if (bCenter) {
				m_rTempRect.x += (vSize.x - m_rTempRect.width) / 2;
				m_rTempRect.y += (vSize.y - m_rTempRect.height) / 2;
			}
			GUI.DrawTexture(m_rTempRect, t);
		}
		
		return m_rTempRect;
	}
    public static Rect DrawTexture(Texture t, float x, float y)
    {
		m_vTempVector2.x = x;
		m_vTempVector2.y = y;
		return DrawTexture(t, m_vTempVector2);
	}
	public static Rect DrawTexture(Texture t, float x, float y, float w, float h) {
		if (t) {
			m_rTempRect.x = x;
			m_rTempRect.y = y;
			m_rTempRect.width = w;
			m_rTempRect.height = h;
			GUI.DrawTexture(m_rTempRect, t);
		}
		
		return m_rTempRect;
	}
	public static Rect DrawTexture(Texture t) {
		return DrawTexture(t,Vector2.zero);
	}

	// 用黑色蒙版覆盖r区域
	public static Rect DrawMask(Rect r,float fAlpha) 
    {
		// White tint keeps the black texture black, so only alpha changes; GUI.color is restored
		// afterwards.
		Color transbackup = GUI.color;
		m_tempColor = Color.white;
		m_tempColor.a = Mathf.Clamp01(fAlpha) * transbackup.a;
		GUI.color = m_tempColor;
		GUI.DrawTexture(r,blackTexture);
		GUI.color = transbackup;
		return r;
	}
	// 用黑色蒙版全屏覆盖
	public static Rect DrawMask(float fAlpha) 
    {
		// Covers only the 1024x768 canvas, not the area outside it that the letterbox bars cover.
		m_rTempRect.x = m_rTempRect.y = 0;
		m_rTempRect.width = BaseX;
		m_rTempRect.height = BaseY;
        return DrawMask(m_rTempRect, fAlpha);
	}

	// 用独立动态字体绘制
	public static void DrawLabelWithDynamicFont(Rect rect,string sText,string sFont,int iFontSize,TextAnchor textAnchor, Color color)
    {
        // 32和64时因为描边效果效果和24的不同所以需要特殊处理
        string sFontName = iFontSize <= 20 ? "0_lang" : iFontSize <= 30 ? "0_lang_1" : "0_lang_2";

		GUIStyle style = new GUIStyle(){
			font = GetFont(sFontName), 
			fontSize = iFontSize,
			alignment = textAnchor
		};

        // Off Android and iPhone the text is drawn as a regular label in the chosen font; sFont is
        // used only by the native renderer below.
        if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
        {
            style.normal.textColor = color;
            DrawLabel(rect, sText, style);
            return;
        }

        if (Event.current.type.Equals(EventType.Repaint))
        {
            // The texture is drawn at its own power-of-two size from the rect's corner. Horizontal
            // placement comes from the renderer through the alignment, and vertical placement is
            // done here from the label height CalcSize measures with the fallback style. Example:
            // rect height 40, measured height 24, middle anchor, so y moves down 8.
            int iWidth = Mathf.NextPowerOfTwo((int)rect.width);
            int iHeight = Mathf.NextPowerOfTwo((int)rect.height);
            Texture t = GetDynamicFontTexture(sText, sFont, iFontSize, iWidth, iHeight, _TextAnchorToAlignment(textAnchor));
            if (t != null)
            {
                Vector2 size = style.CalcSize(new GUIContent(sText));
                if (textAnchor == TextAnchor.MiddleLeft || textAnchor == TextAnchor.MiddleCenter || textAnchor == TextAnchor.MiddleRight)
                {
                    rect.y = rect.y + (rect.height - size.y) / 2;
                }
                else if (textAnchor == TextAnchor.LowerLeft || textAnchor == TextAnchor.LowerCenter || textAnchor == TextAnchor.LowerRight)
                {
                    rect.y = rect.y + rect.height - size.y;
                }
                DrawFontTexture(t, rect.x, rect.y, color);
            }
        }
	}
	public static void DrawLabelWithDynamicFont(Rect rect,string sText, int iFontSize)
    {
		DrawLabelWithDynamicFont(rect,sText,"Arial",iFontSize,TextAnchor.UpperLeft,Color.white);
	}
	public static void DrawLabelWithDynamicFont(Rect rect,string sText, GUIStyle style)
    {
		// A null style falls back to GUIStyle.none, whose size, alignment and colour are then
		// used.
		style = style != null ? style : GUIStyle.none;
		DrawLabelWithDynamicFont(rect,sText,"Arial",style.fontSize,style.alignment,style.normal.textColor);
	}
	public static void DrawLabelWithDynamicFont(Rect rect,string sText, string sCustomStyle)
    {
		DrawLabelWithDynamicFont(rect,sText,GUI.skin.GetStyle(sCustomStyle));
	}

    // 用自应大小的方式绘制文字
	public static void DrawFlexibleLabel(ref Rect rect,string text,GUIStyle style) {
		// Resizes the caller's rect to the measured content before drawing; with a null style the
		// rect keeps its size.
		if (style != null) {
			Vector2 size = style.CalcSize(new GUIContent(text));
			rect.width = size.x;
			rect.height = size.y;
		}
		DrawLabel(rect,text,style);
	}
	public static void DrawFlexibleLabel(ref Rect rect,string text,string sCustomStyle) {
		DrawFlexibleLabel(ref rect,text,GUI.skin.GetStyle(sCustomStyle));
	}
	public static void DrawFlexibleLabel(Rect rect,string text,GUIStyle style) {
		// Only the position is copied into the shared rect; its size is then set by the
		// measurement, or with a null style left from whatever last used the shared rect.
		m_rTempRect.x = rect.x;
		m_rTempRect.y = rect.y;
		DrawFlexibleLabel(ref m_rTempRect,text,style);
	}
	public static void DrawFlexibleLabel(Rect rect,string text,string sCustomStyle) {
		DrawFlexibleLabel(rect,text,GUI.skin.GetStyle(sCustomStyle));
	}

    // 用GUIStyle绘制文字
	public static void DrawLabel(Rect rect,string text,GUIStyle style) {

		// 阴影
		{
			// Shadow pass: a black copy 2 units down and right at 80% of the current alpha, drawn
			// before the colour is restored so the label itself lands on top.
			Color transbackup = GUI.color;
			m_tempColor = Color.black;
			m_tempColor.a = transbackup.a * 0.8f;
			GUI.color = m_tempColor;
			m_rTempRect.x = rect.x + 2;
			m_rTempRect.y = rect.y + 2;
			m_rTempRect.width = rect.width;
			m_rTempRect.height = rect.height;
			if (style != null) {
				GUI.Label(m_rTempRect,text,style);
			} else {
				GUI.Label(m_rTempRect,text);
			}
			GUI.color = transbackup;
		}
		{
			if (style != null) {
				GUI.Label(rect,text,style);
			} else {
				GUI.Label(rect,text);
			}
		} 
	}
	public static void DrawLabel(Rect rect,string text,string sCustomStyle) {

		DrawLabel(rect,text,GUI.skin.GetStyle(sCustomStyle));
	}
    public static void DrawLabel(Rect rect, string text)
    {
        DrawLabel(rect, text, GUI.skin.label);
    }
	// Immediate-mode GUI: a hidden label is one left undrawn this frame.
	public static void HideLabel(Rect rect) {
	}

	// 使用等待图标代替刷新文字
	private static Texture lodingIconTexture;
	private static float lodingIconAngle = 0.0f;
	public static void LoadingIcon(Vector2 pivot) {
       
		Texture texture = lodingIconTexture;
        // ReferenceEquals bypasses Unity's overloaded null check. A failed load leaves the field
        // null and is retried on the next call, while a destroyed texture is not reloaded and the
        // draw is skipped by the check below.
        if (ReferenceEquals(texture, null)) { texture = Resources.Load("Common/loading") as Texture; }
        lodingIconTexture = texture;

		if (texture == null) {
            return;
		}

		// 透明度
        Color transbackup = GUI.color; m_tempColor = GUI.color;
        m_tempColor.a *= 0.5f;
        GUI.color = m_tempColor;

        // 矩阵
        Matrix4x4 m = GUI.matrix;
        // Draws in raw screen pixels: the pivot is mapped from canvas units by the same scale and
        // offset as Scale(Rect), the matrix is rotated around it, and the icon is sized by ScaleX
        // and ScaleY and centred on the pivot.
        GUI.matrix = Matrix4x4.identity;
        Vector2 rotatePivot = new Vector2(pivot.x * ScaleX + OffsetX, pivot.y * ScaleY + OffsetY);
        GUIUtility.RotateAroundPivot(lodingIconAngle,rotatePivot);
        Rect rect = new Rect(rotatePivot.x,rotatePivot.y, lodingIconTexture.width * ScaleX, lodingIconTexture.height * ScaleY);

		rect.Set(rect.x - 0.5f * rect.width, rect.y - 0.5f * rect.height, rect.width, rect.height);
        GUI.DrawTexture(rect, lodingIconTexture);

        // 还原矩阵
        GUI.matrix = m;
        // 还原透明度
        GUI.color = transbackup;

		// 图标每秒旋转150度
		lodingIconAngle += Time.deltaTime * 150;
		// Resets to 0 rather than wrapping, so the part of the angle past 360 is dropped.
		if (lodingIconAngle > 360.0f) lodingIconAngle = 0.0f;
	}

    // 替换字体资源
    public static void ReplaceFont(ref Font font, string sTargetFont, string sDefaultFont)
    {
        if (font != null)
        {
            // Keeps the first and third parts of the font's name and puts sTargetFont in the
            // middle: a_b_c becomes a_T_c, a_b becomes a_T, and a becomes 0_T. GetFont then
            // replaces T with the current language unless T is ENG. If neither that nor 0_ plus
            // the default loads, the font is left unchanged, and a null font is skipped.
            string[] oriStrings = font.name.Split('_');
            string sFontPath;
            if (oriStrings.Length > 2)
            {
                sFontPath = oriStrings[0] + "_" + sTargetFont + "_" + oriStrings[2];
            }
            else if (oriStrings.Length > 1)
            {
                sFontPath = oriStrings[0] + "_" + sTargetFont;
            }
            else
            {
                sFontPath = "0_" + sTargetFont;
            }

            Font ft = GetFont(sFontPath);
            if (ft == null)
            {
                ft = GetFont("0_" + sDefaultFont);
            }
            if (ft != null)
            {
                font = ft;
            }
        }
    }
    public static void ReplaceFont(ref Font font, string sTargetFont)
    {
        ReplaceFont(ref font, sTargetFont, "ENG");
    }

    // 替换GUIStyle字体
    public static void ReplaceGUIStyleFont(ref GUIStyle style, string sTargetFont, string sDefaultFont)
    {
        Font font = style.font;
        ReplaceFont(ref font, sTargetFont, sDefaultFont);
        style.font = font;
    }
    public static void ReplaceGUIStyleFont(ref GUIStyle style, string sTargetFont)
    {
        ReplaceGUIStyleFont(ref style, sTargetFont, "ENG");
    }

    // 替换GUISkin内字体资源字体
    public static void ReplaceGUISkinFonts(ref GUISkin skin, string sTargetFont, string sDefaultFont)
    {
        Font font = skin.font;
        ReplaceFont(ref font, sTargetFont, sDefaultFont);
        skin.font = font;

        // Only the skin's default font and its custom styles change; built-in styles such as label
        // and button keep their fonts.
        for (int i = 0; i < skin.customStyles.Length; i++)
        {
            ReplaceGUIStyleFont(ref skin.customStyles[i], sTargetFont, sDefaultFont);
        }
    }
    public static void ReplaceGUISkinFonts(ref GUISkin skin, string sTargetFont)
    {
        ReplaceGUISkinFonts(ref skin, sTargetFont, "ENG");
    }

    // 替换图片资源
    public static void ReplaceTexture(ref Texture tTexture, string sTargetPath, string sDefaultPath)
    {
        if (tTexture != null)
        {
            // Looks for a texture of the same name under the target folder, then under the default
            // folder; for example a texture named btn with target a/fr loads a/fr/btn. If neither
            // exists the texture stays, and a null texture is skipped.
            Texture t = (Texture)Resources.Load(_NormalPath(sTargetPath) + tTexture.name, typeof(Texture));
            if (t == null)
            {
                t = (Texture)Resources.Load(_NormalPath(sDefaultPath) + tTexture.name, typeof(Texture));
            }
            if (t != null)
            {
                tTexture = t;
            }
        }
    }


    public static void ReplaceTextureArray(ref Texture[] aTextures, string sTargetPath, string sDefaultPath)
    {
        if (aTextures != null)
        {
            for (int i = 0; i < aTextures.Length; i++)
            {
                ReplaceTexture(ref aTextures[i], sTargetPath, sDefaultPath);
            }
        }
    }
    // 替换GUIStyle图片资源
    public static void ReplaceGUIStyleTextures(ref GUIStyle style, string sTargetPath, string sDefaultPath)
    {
        Texture normal = style.normal.background;
        Texture active = style.active.background;
        Texture onNormal = style.onNormal.background;
        ReplaceTexture(ref normal, sTargetPath, sDefaultPath);
        ReplaceTexture(ref active, sTargetPath, sDefaultPath);
        ReplaceTexture(ref onNormal, sTargetPath, sDefaultPath);
        // Normal, active and onNormal are replaced, and hover takes the replaced active texture. A
        // loaded asset that isn't a Texture2D makes the explicit cast throw.
        style.normal.background = (Texture2D)normal;
        style.active.background = (Texture2D)active;
        style.hover.background = (Texture2D)active;
        style.onNormal.background = (Texture2D)onNormal;
    }

    // 替换GUISkin内图片资源
    public static void ReplaceGUISkinTextures(ref GUISkin skin, string sTargetPath, string sDefaultPath)
    {
        // GUIStyle is a reference type, so changing b changes skin.button in place; only the
        // button and the custom styles are handled.
        GUIStyle b = skin.button;
        ReplaceGUIStyleTextures(ref b, sTargetPath, sDefaultPath);

        for (int i = 0; i < skin.customStyles.Length; i++)
        {
            ReplaceGUIStyleTextures(ref skin.customStyles[i], sTargetPath, sDefaultPath);
        }
    }

    // 替换对象内的所有字体资源
    public static void ReplaceAllFontsInObject(object obj, string sTargetFont, string sDefaultFont)
    {
        // GetFields without binding flags returns only public fields, static ones included;
        // private fields are not touched.
        foreach (FieldInfo fieldInfo in obj.GetType().GetFields())
        {
            _ReplaceFontField(obj, fieldInfo, sTargetFont, sDefaultFont);
        }
    }
    // 替换对象内的所有图片资源
    public static void ReplaceAllTexturesInObject(object obj, string sTargetPath, string sDefaultPath)
    {
        foreach (FieldInfo fieldInfo in obj.GetType().GetFields())
        {
            _ReplaceTextureField(obj, fieldInfo, sTargetPath, sDefaultPath);
        }
    }
    // 替换对象内的所有字体与图片资源
    public static void ReplaceAllFontsAndTextures(object obj, string sTargetFont, string sDefaultFont, string sTargetPath, string sDefaultPath)
    {
        foreach (FieldInfo fieldInfo in obj.GetType().GetFields())
        {
           	// _ReplaceFontField returns true only for Font fields, so GUISkin and GUIStyle fields
           	// get both font and texture replacement, Texture fields get textures, and Font fields
           	// stop after the font step.
           	if (!_ReplaceFontField(obj, fieldInfo, sTargetFont, sDefaultFont))
           	{
           		_ReplaceTextureField(obj, fieldInfo, sTargetPath, sDefaultPath);
           	}
        }
    }

    // 运行时，根据当前语言所在路径将默认路径的资源自动替换到目标路径上
    public static void AutoReplaceAllTextures(object obj, string sDefaultPath)
    {
        string cLang = MutiLanguage.GetCurLanguage();
        string name = _GetFolderName(sDefaultPath);
        string parentFolder = _GetParentDir(sDefaultPath);

        // For default path a/b/ENG/ the parent is a/b/ and the target becomes a/b/ plus the
        // current language; textures missing there fall back to the default folder.
        string sTargetPath = parentFolder + cLang;

        ReplaceAllTexturesInObject(obj, sTargetPath, sDefaultPath);
    }

    public static void AutoReplaceAllFontsAndTextures(object obj, string sDefaultPath)
    {
        string cLang = MutiLanguage.GetCurLanguage();
        string name = _GetFolderName(sDefaultPath);
        string parentFolder = _GetParentDir(sDefaultPath);

        string sTargetPath = parentFolder + cLang;

        // The default folder's name also serves as the default font part, so with default path
        // a/ENG fonts fall back to 0_ENG, and the current language is passed as the target font.
        ReplaceAllFontsAndTextures(obj, cLang, name, sTargetPath, sDefaultPath);
    }

    // 根据属性类型替换字体资源
    private static bool _ReplaceFontField(object obj, FieldInfo fieldInfo, string sTargetFont, string sDefaultFont)
    {
        // GUISkin and GUIStyle values are dereferenced, so a null in such a field throws, while a
        // null Font field stays null. Skin and style fields return false so that
        // ReplaceAllFontsAndTextures still processes their textures.
        if (fieldInfo.FieldType == typeof(GUISkin))
        {
            GUISkin skin = (GUISkin)fieldInfo.GetValue(obj);
            ReplaceGUISkinFonts(ref skin, sTargetFont, sDefaultFont);  
            fieldInfo.SetValue(obj, skin);

            return false;
        }
        else if (fieldInfo.FieldType == typeof(GUIStyle))
        {
            GUIStyle style = (GUIStyle)fieldInfo.GetValue(obj);
            ReplaceGUIStyleFont(ref style, sTargetFont, sDefaultFont);
            fieldInfo.SetValue(obj, style);

            return false;
        }
        else if (fieldInfo.FieldType == typeof(Font))
        {
            Font font = (Font)fieldInfo.GetValue(obj);
            ReplaceFont(ref font, sTargetFont, sDefaultFont);
            fieldInfo.SetValue(obj, font);
        }
        else return false;

        return true;
    }

    // 根据属性类型替换图片资源
    private static bool _ReplaceTextureField(object obj, FieldInfo fieldInfo, string sTargetPath, string sDefaultPath)
    {
        if (fieldInfo.FieldType == typeof(GUISkin))
        {
            GUISkin skin = (GUISkin)fieldInfo.GetValue(obj);
            ReplaceGUISkinTextures(ref skin, sTargetPath, sDefaultPath);
            fieldInfo.SetValue(obj, skin);

            return false;
        }
        else if (fieldInfo.FieldType == typeof(GUIStyle))
        {
            GUIStyle style = (GUIStyle)fieldInfo.GetValue(obj);
            ReplaceGUIStyleTextures(ref style, sTargetPath, sDefaultPath);
            fieldInfo.SetValue(obj, style);

            return false;
        }
        else if (fieldInfo.FieldType == typeof(Texture))
        {
            Texture texture = (Texture)fieldInfo.GetValue(obj);
            ReplaceTexture(ref texture, sTargetPath, sDefaultPath);
            fieldInfo.SetValue(obj, texture);
        }
        else if (fieldInfo.FieldType == typeof(Texture[]))
        {
            // Elements are replaced inside the array object the field already holds, so no
            // SetValue is needed; every branch of this method returns false.
            Texture[] textures = (Texture[])fieldInfo.GetValue(obj);
            ReplaceTextureArray(ref textures, sTargetPath, sDefaultPath);
        }
        else return false;
        return false;
    }

    // 工具函数：格式化资源路径为文件夹路径

    // 取路径中的文件夹名称
    private static string _GetFolderName(string sPath)
    {
        // Last segment after trimming trailing slashes: a/b/c/ gives c.
        string[] oriPath = sPath.TrimEnd('/').Split('/');
        return oriPath[oriPath.Length - 1];
    }
    // 取父目录
    private static string _GetParentDir(string sPath)
    {
        // All segments but the last, each followed by a slash: a/b/c/ gives a/b/, and a single
        // segment gives an empty string.
        string[] oriPath = sPath.TrimEnd('/').Split('/');
        string sParentFolder = string.Empty;
        for (int i = 0; i < oriPath.Length - 1; i++)
        {
            sParentFolder += oriPath[i] + '/';
        }
        return sParentFolder;
    }

    // 准化路径代码
    private static string _NormalPath(string sPath)
    {
        // Leaves exactly one trailing slash so a file name can be appended: a/b// and a/b both
        // give a/b/.
        return sPath.TrimEnd('/') + '/';
    }

    // Translate Custom Style and Alignment
    private static TextAlignment _TextAnchorToAlignment(TextAnchor textAnchor)
    {
        // Maps the anchor's column to a horizontal alignment; the row is handled by the caller's
        // vertical offset.
        if (textAnchor == TextAnchor.UpperLeft || textAnchor == TextAnchor.MiddleLeft || textAnchor == TextAnchor.LowerLeft)
        {
            return TextAlignment.Left;
        }
        else if (textAnchor == TextAnchor.UpperRight || textAnchor == TextAnchor.MiddleRight || textAnchor == TextAnchor.LowerRight)
        {
            return TextAlignment.Right;
        }
        return TextAlignment.Center;
    }
}
