/*
 * Draws a small HTML-like markup with Unity's GUILayout inside a given rectangle, and can turn a
 * node back into markup text. The string and node entry points all end in the private XmlReader
 * renderer, which resets the shared state, opens an area and a first horizontal row, and walks the
 * nodes. Elements such as center, br, img, font, offset, space, texture and uicontent change the
 * style or draw, text nodes draw labels, and the end tags of center, font and offset pop the saved
 * style. The current style, the stack of saved styles, the two alignment flags and the layout rect
 * are all static, so renders must run one at a time. PrintHTML walks a node the same way and
 * writes the markup out again, with uicontent replaced by its stored content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;

public class CUIHtml
{
	//---------------------------------------------------------------------
	// Private data
	//---------------------------------------------------------------------
	static GUIStyle		m_curStyle			= new GUIStyle();
	/// <summary>
	/// Holds copies of m_curStyle pushed by center, font and offset, each popped by the matching
	/// end tag; it is cleared at the start of every render.
	/// </summary>
	static Stack		m_StyleStack		= new Stack();
	/// <summary>
	/// True inside a center block; it makes text and images use centered anchors and makes br open
	/// full-width rows.
	/// </summary>
	static bool			m_bCenter			= false;
	/// <summary>
	/// Set by a middle-aligned img so that a center opened right after it keeps the MiddleCenter
	/// anchor; the next text node clears it.
	/// </summary>
	static bool			m_bMiddle			= false;
	/// <summary>
	/// The area being laid out, which is rect moved by offset; its width and height limit the
	/// filler boxes.
	/// </summary>
	static Rect			m_rLayoutRect		= new Rect(0.0f, 0.0f, 1024.0f, 768.0f);


	static string m_sDefaultFont = "0_ENG";
	/// <summary>
	/// Parsed by ColorFromHtml, so it must keep the #RRGGBB form.
	/// </summary>
	static string m_sDefaultFontColor = "#BCF3FF";
	/// <summary>
	/// Pixel height of the gap a br adds when it has no spacing attribute.
	/// </summary>
	static int m_iDefaultSpacing = 6;

	//---------------------------------------------------------------------
	// Public
	//---------------------------------------------------------------------
	public static void DrawHTML(string sHTML, Rect rect)
	{
		DrawHTML(sHTML, rect, Vector2.zero);
	}
	//---------------------------------------------------------------------
	public static void DrawHTML(string sHTML, Rect rect, Vector2 offset)
	{
		// Wrapping in an html root makes text with several top-level elements, or bare text, one
		// well-formed XML document; a null XmlResolver keeps external resources from being
		// resolved.
		DrawHTML(new XmlTextReader(new StringReader("<html>" + sHTML + "</html>")) { XmlResolver = null }, rect, offset);
	}
	//---------------------------------------------------------------------
	public static void DrawHTML(XmlNode xmlNode, Rect rect)
	{
		DrawHTML(xmlNode, rect, Vector2.zero);
	}
	//---------------------------------------------------------------------
	public static void DrawHTML(XmlNode xmlNode, Rect rect, Vector2 offset)
	{
        // A null node draws nothing and opens no area.
        if (xmlNode != null)
        {
            DrawHTML(new XmlNodeReader(xmlNode), rect, offset);
        }
	}
	//---------------------------------------------------------------------
	static void DrawHTML(XmlReader reader, Rect rect)
	//---------------------------------------------------------------------
	{
		DrawHTML(reader, rect, Vector2.zero);
	}
	//---------------------------------------------------------------------
	static void DrawHTML(XmlReader reader, Rect rect, Vector2 offset)
	//---------------------------------------------------------------------
	{
		// The offset only moves the origin; width and height stay as given.
		m_rLayoutRect = rect;
		m_rLayoutRect.x += offset.x;
		m_rLayoutRect.y += offset.y;
		// Reset here because the state is static and would otherwise carry over from an earlier
		// render.
		m_bCenter = false;
		m_bMiddle = false;

		// Stack
		m_StyleStack.Clear();

		// A new base style each render, since tag handlers change m_curStyle in place.
		m_curStyle = new GUIStyle();
		m_curStyle.font = CUICommon.GetFont(m_sDefaultFont);
		CUICommon.ReplaceGUIStyleFont(ref m_curStyle, MutiLanguage.GetCurLanguage());
		m_curStyle.alignment = TextAnchor.LowerLeft;
		m_curStyle.normal.textColor = ColorFromHtml(m_sDefaultFontColor);
		m_curStyle.stretchWidth = false;
		m_curStyle.stretchHeight = true;

		// _BR, _Center and _CenterEnd each end the current horizontal group and begin a new one,
		// so one group is still open for the EndHorizontal after parsing.
		GUILayout.BeginArea(m_rLayoutRect, m_curStyle);
		GUILayout.BeginHorizontal(m_curStyle, GUILayout.MinHeight(0.0f));
        _ParseHTML(reader);
        GUILayout.EndHorizontal();
		// An empty box below the last row, allowed to grow up to the area height.
		GUILayout.Box("", m_curStyle, GUILayout.MaxHeight(m_rLayoutRect.height), GUILayout.MinHeight(0.0f)); // Label 떄문에
		GUILayout.EndArea();
	}
	//---------------------------------------------------------------------
	static void _ParseHTML(string sHTML)
	//---------------------------------------------------------------------
	{
		// Lets uicontent entries be parsed recursively with the caller's style, stack and flags.
		_ParseHTML(new XmlTextReader(new StringReader("<html>" + sHTML + "</html>")) { XmlResolver = null });
    }

	//---------------------------------------------------------------------
	static void _ParseHTML(XmlReader reader)
	//---------------------------------------------------------------------
	{
		// Tag and attribute names are compared lower-cased; unknown elements and their end tags
		// are skipped, but their text children are still drawn.
		while(reader.Read())
		{
			switch(reader.NodeType)
			{
				case XmlNodeType.Element :
					if (reader.Name.ToLower() == "center")
                    {
                        _Center();
                    }
                    else if (reader.Name.ToLower() == "br")
                    {
						// The loop stops at the first spacing attribute.
						int iSpacing = m_iDefaultSpacing;
						while (reader.MoveToNextAttribute())
						{
							if (reader.Name.ToLower() == "spacing")
							{
								iSpacing = Convert.ToInt32(reader.Value);
								break;
							}
						}
						_BR(iSpacing);
                    }
                    else if (reader.Name.ToLower() == "img")
                    {
                        string src = string.Empty;
						// A value of -1 keeps the texture's own size for that axis in _IMG.
						int iWidth = -1;
						int iHeight = -1;
						// _IMG only acts on "middle"; any other value behaves like this default.
						string sAlign = "bottom";

                        while (reader.MoveToNextAttribute())
                        {
                            if (reader.Name.ToLower() == "src")
                            {
                                src = reader.Value;
                            }
							else if (reader.Name.ToLower() == "width")
							{
								iWidth = Convert.ToInt32(reader.Value);
							}
							else if (reader.Name.ToLower() == "height")
							{
								iHeight = Convert.ToInt32(reader.Value);
							}
							else if (reader.Name.ToLower() == "align")
							{
								sAlign = reader.Value;
							}
                        }
						_IMG(src, iWidth, iHeight, sAlign);
                    }
                    else if (reader.Name.ToLower() == "font")
                    {
                        //제일먼저 나오는 것에 대해서만 셋팅된다.
						string reFace = string.Empty;
						string reColor = string.Empty;

						while (reader.MoveToNextAttribute() && (reFace == string.Empty || reColor == string.Empty))
                        {
							if (reader.Name.ToLower() == "face")
								reFace = reader.Value;
							else if (reader.Name.ToLower() == "color")
								reColor = reader.Value;
                        }
						// Called even without attributes, so every font tag pushes a style that
						// its /font pops.
						_Font(reFace, reColor);
                    }
					else if (reader.Name.ToLower() == "uicontent")
                    {
                        // Only the first attribute is checked, so id must come first; if
                        // CommonData is not ready, the tag draws nothing.
                        if (reader.MoveToNextAttribute() && reader.Name.ToLower() == "id")
                        {
							if (CommonData.ReadyToUse)
							{
								int iID = Convert.ToInt32(reader.Value);
								_ParseHTML(CommonData.UIContent(iID));
							}
                        }
                    }
					else if (reader.Name.ToLower() == "offset")
					{
						// A missing x or y stays 0; invariant culture makes "1.5" parse the same
						// in every locale.
						float x = 0;
						float y = 0;
						while (reader.MoveToNextAttribute())
						{
							if (reader.Name.ToLower() == "x")
								x = (float)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
							else if (reader.Name.ToLower() == "y")
								y = (float)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
						}
						_Offset(x, y);
					}
					else if (reader.Name.ToLower() == "space")
					{
						// Default gap is 8 pixels; only the first attribute is read, and it must
						// be px.
						float px = 8.0f;
						if (reader.MoveToNextAttribute())
						{
							if (reader.Name.ToLower() == "px")
							{
								px = (float)Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture);
							}
						}
						_Space(px);
					}
                    else if (reader.Name.ToLower() == "texture")
                    {
						string src = string.Empty;
						int x = 0;
						int y = 0;

						while (reader.MoveToNextAttribute())
						{
							if (reader.Name.ToLower() == "src")
								src = reader.Value;
                            else if (reader.Name.ToLower() == "x")
							{
								x = Convert.ToInt32(reader.Value);
							}
							else if (reader.Name.ToLower() == "y")
							{
								y = Convert.ToInt32(reader.Value);
							}
							
						}
						// Unlike img, this does not go through GetRect, so it takes no space in
						// the row.
						_TEXTURE(src, x, y);
                    }
					break;

				case XmlNodeType.Text :
					_Text(reader.Value);
					break;

				case XmlNodeType.EndElement :
					// Only the three tags that push a style have end handling.
					if (reader.Name.ToLower() == "center")
                    {
                        _CenterEnd();
                    }
                    else if (reader.Name.ToLower() == "font")
					{
						_FontEnd();
					}
					else if (reader.Name.ToLower() == "offset")
					{
						_OffsetEnd();
					}
					break;
			}
		}
	}

	//---------------------------------------------------------------------
	static void _Text(string s)
	//---------------------------------------------------------------------
	{
		// Tabs and line breaks are removed rather than turned into spaces, so "a\nb" draws "ab";
		// new lines come only from br.
		s = s.Replace("\t", string.Empty).Replace("\r", string.Empty).Replace("\n", string.Empty);
		// Sizes the label from its content and the current style and adds it to the current row.
		Rect r = GUILayoutUtility.GetRect(new GUIContent(s), m_curStyle);
		CUICommon.DrawLabel(r, s, m_curStyle);
		// A middle-aligned image changes the anchor for the text that follows it; once that text
		// is drawn, the bottom anchor is restored.
		m_bMiddle = false;
		m_curStyle.alignment = m_bCenter ? TextAnchor.LowerCenter : TextAnchor.LowerLeft;
	}
	//---------------------------------------------------------------------
	static void _BR(int iSpacing)
	//---------------------------------------------------------------------
	{
		// Both branches end the row with a flexible filler, add a box iSpacing high as the gap,
		// and open a new row; in a centered block the new row is fixed at the area width and
		// starts with a zero-height filler, as in _Center. For example, spacing=10 leaves a
		// 10-pixel box between the rows.
		if(m_bCenter)
		{
			GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.MinWidth(0.0f));		// 긴텍스트 대비
			GUILayout.EndHorizontal();
			GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.Height(iSpacing));
			GUILayout.BeginHorizontal(m_curStyle, GUILayout.Width(m_rLayoutRect.width));
			GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.MinWidth(0.0f), GUILayout.Height(0.0f));		// 긴텍스트 대비
		}
		else
		{
			GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.MinWidth(0.0f));
			GUILayout.EndHorizontal();
			GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.Height(iSpacing));
			GUILayout.BeginHorizontal(m_curStyle);
		}
	}

	//---------------------------------------------------------------------
	static void _IMG(string src, int iWidth, int iHeight, string sAlign)
	//---------------------------------------------------------------------
	{
		// Nothing is drawn when src names no loadable resource.
		Texture2D tex = (Texture2D)Resources.Load(src);
		if(tex != null)
		{
            // A width or height of 0 or more replaces that axis only, so a 256x128 texture with
            // width=64 is laid out as 64x128.
            GUILayoutOption[] options = new GUILayoutOption[] { GUILayout.Width(tex.width), GUILayout.Height(tex.height) };
			if(iWidth >= 0)
				options[0] = GUILayout.Width(iWidth);
			if(iHeight >= 0)
				options[1] = GUILayout.Height(iHeight);

			if(sAlign.ToLower() == "middle")
			{
				m_bMiddle = true;
				// The anchor stays changed until the next text node resets it.
				m_curStyle.alignment = m_bCenter ? TextAnchor.MiddleCenter : TextAnchor.MiddleLeft;
			}
			Rect rContent = GUILayoutUtility.GetRect(new GUIContent(tex), m_curStyle, options);
			// The offset tag's contentOffset is added by hand because GUI.DrawTexture draws at the
			// rect given.
			rContent.x += m_curStyle.contentOffset.x;
			rContent.y += m_curStyle.contentOffset.y;
            GUI.DrawTexture(rContent, tex);
		}
	}

	//---------------------------------------------------------------------
	static void _Center()
	//---------------------------------------------------------------------
	{
		// Style Stack
		m_StyleStack.Push(new GUIStyle(m_curStyle));

		// Keeps the middle anchor when an image has just set it.
		m_curStyle.alignment = m_bMiddle ? TextAnchor.MiddleCenter : TextAnchor.LowerCenter;

		// Ends the current row and opens one fixed at the area width, so the centered anchor spans
		// the whole area.
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal(m_curStyle, GUILayout.Width(m_rLayoutRect.width), GUILayout.MinHeight(0.0f));
		GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.MinWidth(0.0f), GUILayout.Height(0.0f));		// 긴텍스트 대비

		m_bCenter = true;
	}
	//---------------------------------------------------------------------
	static void _CenterEnd()
	//---------------------------------------------------------------------
	{
		GUILayout.Box("", m_curStyle, GUILayout.MaxWidth(m_rLayoutRect.width), GUILayout.MinWidth(0.0f), GUILayout.Height(0.0f));			// 긴텍스트 대비
		GUILayout.EndHorizontal();

		// The pop returns the most recent push from center, font or offset, so tags must nest for
		// this to restore the style saved by _Center.
		m_curStyle = (GUIStyle)m_StyleStack.Pop();

		// The new row has no fixed width again, as at the start of a render.
		GUILayout.BeginHorizontal(m_curStyle, GUILayout.MinHeight(0.0f));

		m_bCenter = false;
	}
	//---------------------------------------------------------------------
	static void _Font(string sFont, string sColor)
	//---------------------------------------------------------------------
	{
		// Style Stack
		m_StyleStack.Push(new GUIStyle(m_curStyle));

		// Set Style
        if (CUICommon.GetFont(sFont) != null)
        {
            // An unknown face keeps the inherited font; the language-specific replacement runs
            // only when a font was found.
            m_curStyle.font = CUICommon.GetFont(sFont);
			CUICommon.ReplaceGUIStyleFont(ref m_curStyle, MutiLanguage.GetCurLanguage());
        }
        // An empty color keeps the inherited color.
        if (sColor != string.Empty)
		{
			m_curStyle.normal.textColor = ColorFromHtml(sColor);
		}
	}
	//---------------------------------------------------------------------
	static void _FontEnd()
	//---------------------------------------------------------------------
	{
		// Style Stack
		m_curStyle = (GUIStyle)m_StyleStack.Pop();
	}
	//---------------------------------------------------------------------
	static void _Offset(float x, float y)
	//---------------------------------------------------------------------
	{
		// Style Stack
		m_StyleStack.Push(new GUIStyle(m_curStyle));

		// Set Style
		m_curStyle.contentOffset = new Vector2(x, y);
	}
	//---------------------------------------------------------------------
	static void _OffsetEnd()
	//---------------------------------------------------------------------
	{
		// Style Stack
		m_curStyle = (GUIStyle)m_StyleStack.Pop();
	}
	//---------------------------------------------------------------------
	static void _Space(float pixels)
	//---------------------------------------------------------------------
	{
		GUILayout.Space(pixels);
	}

	//---------------------------------------------------------------------
	static void _TEXTURE(string src, int x, int y)
	//---------------------------------------------------------------------
	{
		// In PC mode every "prompt/" in the path becomes "prompt/PC/", for example "ui/prompt/key"
		// becomes "ui/prompt/PC/key"; the next lines reload the original path when that load
		// fails.
		Texture texture = Resources.Load<Texture>(CommonData.pcMode ? src.Replace("prompt/", "prompt/PC/") : src);

		// temp
		if (!texture)
			texture = Resources.Load<Texture>(src);

		int width = Texture2DExt.WidthOrg(src);
		int height = Texture2DExt.HeightOrg(src);

		// When Texture2DExt gives 0 for both sizes, the loaded texture's own size is used.
		if (width == 0 && height == 0)
		{
			width = texture.width;
			height = texture.height;
		}

		// Drawn by CUICommon at x, y, outside the GUILayout flow.
		CUICommon.DrawTexture(texture, x, y, width, height);
	}


	//---------------------------------------------------------------------
	public static Color ColorFromHtml (string hexString)
	//---------------------------------------------------------------------
	{
	    // Skips the first character and reads three pairs of hex digits as red, green and blue;
	    // alpha is 1. For example, "#BCF3FF" gives 188/255, 243/255 and 255/255, about 0.737,
	    // 0.953 and 1.0; characters after the seventh are ignored.
	    return new Color (Convert.ToInt32 (hexString.Substring (1, 2), 16) / 255f,
	                      Convert.ToInt32 (hexString.Substring (3, 2), 16) / 255f,
	                      Convert.ToInt32 (hexString.Substring (5, 2), 16) / 255f);
	}

	//---------------------------------------------------------------------
	public static string PrintHTML(XmlNode xmlNode) 
	//---------------------------------------------------------------------
	{
		// A null node gives an empty string.
		return xmlNode == null ? string.Empty : PrintHTML(new XmlNodeReader(xmlNode));
	}

	//---------------------------------------------------------------------
	static string PrintHTML(XmlReader reader)
	//---------------------------------------------------------------------
	{
		string sHTML = string.Empty;
		
		while (reader.Read())
		{
			switch (reader.NodeType)
			{
                case XmlNodeType.Element:
                    string lower = reader.Name.ToLower();
                    // uicontent is replaced by its stored content as plain text, not parsed;
                    // nothing is written when CommonData is not ready or id is not the first
                    // attribute.
                    if (lower == "uicontent")
                    {
                        if (reader.MoveToNextAttribute() && reader.Name.ToLower() == "id")
                        {
                            if (CommonData.ReadyToUse)
                            {
                                int uiID = Convert.ToInt32(reader.Value);
                                sHTML += CommonData.UIContent(uiID);
                            }
                        }
                    }
                    else
                    {
                        sHTML = sHTML + "<" + reader.Name;
                        while (reader.MoveToNextAttribute())
                        {
                            string textLine = sHTML;
                            // Attributes are written in single quotes, in the order the reader
                            // returns them.
                            sHTML = textLine + " " + reader.Name + "=\'" + reader.Value + "\'";
                        }
                        // Tags that have no end handling are self-closed so the output parses
                        // again as XML; for example, br with spacing 10 becomes <br spacing='10'
                        // />.
                        if (((lower == "img" || (lower == "br")) || (lower == "space")) || (lower == "texture"))
                        {
                            sHTML = sHTML + " /";
                        }
                        sHTML = sHTML + ">";
                    }
                    break;

                case XmlNodeType.Text:
                    sHTML = sHTML + reader.Value;
                    break;

                case XmlNodeType.EndElement:
                    sHTML = sHTML + "</" + reader.Name + ">";
                    break;
			}
		}
		return sHTML;
    }
}
