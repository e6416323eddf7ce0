/*
 * Draws a callback's GUI in front of the caller. During a Repaint the callback runs in the
 * caller's pass with GUI.color fully transparent, so it still takes up layout and events but shows
 * nothing. A frame later it is queued on a hidden GUIExt component for depth GUI.depth - 1, whose
 * own OnGUI draws it visibly inside a screen-sized area. Each component's queue is cleared at
 * frame end, and LateUpdate destroys a component left with no callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GUIExt : MonoBehaviour
{
	#region statics
	static Texture2D _transparentPixel;
	public static Texture2D transparentPixel
	{
		get
		{
			// Unity's bool check is also false for a destroyed texture, so the texture is rebuilt
			// then.
			if(!_transparentPixel)
			{
				_transparentPixel = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "transparentPixel", hideFlags = HideFlags.HideAndDontSave };
				_transparentPixel.SetPixels(new Color[] { new Color(0f, 0f, 0f, 0f) });
				_transparentPixel.Apply(false, true);
			}
			return _transparentPixel;
		}
	}

	static Texture2D _pixel;
	public static Texture2D pixel
	{
		get
		{
			if(!_pixel)
			{
				_pixel = new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = "whitePixel", hideFlags = HideFlags.HideAndDontSave };
				_pixel.SetPixels(new Color[] { Color.white });
				_pixel.Apply(false, true);
			}
			return _pixel;
		}
	}

	static bool initialized;
	static GameObject gameObjectInstance;
	static void Initialize()
	{
		if (initialized)
		{
			return;
		}
		initialized = true;

		// Hidden host for the per-depth components, kept across scene loads.
		gameObjectInstance = new GameObject("#GUIExt");
		gameObjectInstance.hideFlags = HideFlags.HideInHierarchy;
		UnityEngine.Object.DontDestroyOnLoad(gameObjectInstance);
	}

	#endregion
	#region properties

	static Dictionary<int, GUIExt> guiDict = new Dictionary<int, GUIExt>();

	int guiDepth = 1;

	Rect screenRect;

	#endregion
	#region privates

	event Action guiCallback;

	#endregion
	#region OnGUI


	public static void OnGUI(Action callback)
	{
		Initialize();

		if(Event.current == null)
		{
			throw new Exception("You can only call GUI functions from inside OnGUI.");
		}

		if(callback != null)
		{
			if(Event.current.type != EventType.Repaint)
			{
				callback();
			}
			else
			{
				var c0 = new Color(0f, 0f, 0f, 0f);
				var c1 = GUI.color;
				GUI.color = c0;

				callback();

				GUI.color = c1;

				var depth = GUI.depth - 1;
				// Replaces an entry whose component has been destroyed.
				if(!guiDict.ContainsKey(depth) || !guiDict[depth])
				{
					guiDict[depth] = gameObjectInstance.AddComponent<GUIExt>();
					guiDict[depth].guiDepth = depth;
				}

				CDaemon.CallAfterOneFrame(() => {
					guiDict[depth].guiCallback += callback;
				});
			}
		}
	}

	private void Start()
	{
		CDaemon.WhileCallOnFrameEnd(() => true, () => {
			guiCallback = null;
		});
	}

	private void LateUpdate()
	{
		if(guiCallback == null)
		{
			Destroy(this);
		}
	}

	private void OnGUI()
	{
		if(guiCallback != null)
		{
			// Each callback gets its own screen-sized layout area.
			foreach(Action callback in guiCallback.GetInvocationList())
			{
				_OnGUI(callback);
			}
		}
	}

	private void _OnGUI(Action callback)
	{
		var guiSkin = GUI.skin;

		GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

		GUILayout.BeginHorizontal();
		{
			GUILayout.BeginVertical();

			callback();

			GUILayout.EndVertical();

			GUILayout.FlexibleSpace();
		}
		GUILayout.EndHorizontal();

		GUILayout.EndArea();

		// Resets GUI state so that the next callback starts from defaults.
		GUI.depth = guiDepth;
		GUI.skin = guiSkin;
		GUI.enabled = true;
		GUI.matrix = Matrix4x4.identity;
		var c = Color.white;
		GUI.backgroundColor = GUI.contentColor = GUI.color = c;

	}
	#endregion
}
