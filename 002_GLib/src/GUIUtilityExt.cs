/*
 * Converts a GUI rect to screen space through its min and max corners.
 */
using UnityEngine;

public class GUIUtilityExt
{

	public static Rect GUIToScreenRect(Rect guiRect)
	{
		return new Rect() {
			min = GUIUtility.GUIToScreenPoint(guiRect.min),
			max = GUIUtility.GUIToScreenPoint(guiRect.max)
		};
	}

}
