/*
 * Shows an in-game profiler overlay on a CDaemon singleton. It is toggled by console commands or
 * by a held button, and it draws only when cheat codes are enabled. Update counts frames, and
 * every 1.5 seconds of real time _OnInterval rebuilds the text in m_sInfo. The text holds FPS and
 * ms per frame, and in detail mode also device info, loaded-object counts, memory, and timings
 * from the static Begin/End calls. OnGUI sizes a draggable window to that text and draws it.
 * Recordings are static, are kept only while active, and are cleared on deactivation and on each
 * scene load.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine.Profiling;

public class MProfile : CDaemon<MProfile>
{
	/// <summary>
	/// Unity draws lower GUI.depth on top, so this near-minimum value keeps the overlay above other
	/// OnGUI layers.
	/// </summary>
	private static int m_iGUIDepth = -2147483647;
	private static bool m_bActive = false;
	private static GUIStyle m_GUIStyle = null;
	private static GUIContent m_GUIContent = new GUIContent();

	public static bool IsActive { get { return m_bActive; } }

	private float m_fUpdateInterval = 1.5f;
	private float m_fNextInterval;
	private float m_fTimeNow;
	private int m_iFrames;
	private float m_fFPS;
	private float m_fTotalSec;
	private StringBuilder m_sInfo = new StringBuilder();
	private Rect m_rWindowRect;
	private int m_iWindowID = CUICommon.iWindowID;
    private bool m_bBtnPressed = false;
    private float m_fBtnPressedTime = 0f;
	private static bool m_bDetail = false;

	/// <summary>
	/// Timings keyed by label; recordingKeys holds the same labels so they can be sorted for
	/// display.
	/// </summary>
	private static Dictionary<string, ProfilerRecording> recordings = new Dictionary<string, ProfilerRecording>();
	private static List<string> recordingKeys = new List<string>();

	private void OnLevelWasLoaded(int level) 
	{
		_ClearRecordings();
	}

	private void Awake()
	{
		while(!CommonData.ReadyToUse)
			;
		m_rWindowRect.width = 190;
		m_rWindowRect.x = (Screen.width-m_rWindowRect.width) * 0.5f;
		m_rWindowRect.y = 0;

		// Places the command-line UI one step below the profiler, so the profiler draws over it.
		CDaemon<CommandLineUI>.Instance.guiDepth = -2147483646;

		CommandLine.commandHandler += delegate(string[] command)
		{
			string str = command[0].ToLower();
			// The first word is matched case-insensitively; returning true claims the command and
			// false lets other handlers see it. The array must not be empty.
			if(str == "profile" || str == "cheat" || str == "fps")
			{
				Active(!IsActive);
				Debug.Log("profiler " + (IsActive ? "on" : "off"));
				return true;
			}
			else
				return false;
		};
	}

	private void Start()
	{
		m_fNextInterval = Time.realtimeSinceStartup + m_fUpdateInterval;
		m_iFrames = 0;
	}

	private void Update()
	{
		if(m_bBtnPressed)
		{
			// Holding the button for more than 3 seconds toggles the overlay, recenters it at the
			// top, and restarts the hold timer so it does not toggle again at once.
			if(Time.realtimeSinceStartup - m_fBtnPressedTime > 3)
			{
				_Active(!m_bActive);
				m_rWindowRect.x = (Screen.width - m_rWindowRect.width) * 0.5f;
				m_rWindowRect.y = 0;
				m_fBtnPressedTime = Time.realtimeSinceStartup;
				_OnInterval();
			}
		}
		else
		{
			m_fBtnPressedTime = Time.realtimeSinceStartup;
		}

		m_iFrames++;

		// Assigns m_fTimeNow before comparing, so _OnInterval reads the same time; the next
		// deadline and the frame count reset after each report.
		if((m_fTimeNow = Time.realtimeSinceStartup) > m_fNextInterval)
		{
			_OnInterval();
			m_fNextInterval = m_fTimeNow + m_fUpdateInterval;
			m_iFrames = 0;
		}
	}

	private void _OnInterval()
	{
        if (!ServerInterface.IsCheatCodeEnabled)
			return;

		if(!m_bActive)
			return;

		// Elapsed time since the previous report, because m_fNextInterval was set to that report's
		// time plus the interval. Example: a report at 10.0 sets 11.5; at 11.6 the total is 1.6 s,
		// and 96 frames give 60 FPS and 16.67 ms/frame.
		m_fTotalSec = m_fTimeNow - m_fNextInterval + m_fUpdateInterval;
		m_fFPS = m_iFrames / m_fTotalSec;
		float totalMS = m_fTotalSec * 1000;
		float msPerFrame = totalMS/m_iFrames;

		_SetInfo(m_fFPS.ToString("f2") + " FPS");
		_ConcatInfo(" (" + msPerFrame.ToString("f2") + " ms/frame)");

		if(m_bDetail)
		{
			_AppendSeparator();

			int iPadWidth = "SystemInfo.graphicsMemorySize: ".Length;
			_AppendInfo("SystemInfo.deviceModel: ".PadRight(iPadWidth) + SystemInfo.deviceModel);
			_AppendInfo("SystemInfo.processorType: ".PadRight(iPadWidth) + SystemInfo.processorType);
			_AppendInfo("SystemInfo.processorCount: ".PadRight(iPadWidth) + SystemInfo.processorCount);
			_AppendInfo("SystemInfo.graphicsMemorySize: ".PadRight(iPadWidth) + SystemInfo.graphicsMemorySize + " MB");
			_AppendInfo("SystemInfo.systemMemorySize: ".PadRight(iPadWidth) + SystemInfo.systemMemorySize + " MB");

			_AppendSeparator();

			// Counts every loaded object of each type, including inactive and non-scene assets.
			GameObject[] allGameObjects = Resources.FindObjectsOfTypeAll(typeof(GameObject)) as GameObject[];
			Texture[] allTextures = Resources.FindObjectsOfTypeAll(typeof(Texture)) as Texture[];
			Component[] allComponents = Resources.FindObjectsOfTypeAll(typeof(Component)) as Component[];
			_AppendInfo("All: ".PadRight(iPadWidth) + Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length);
			_AppendInfo("Textures: ".PadRight(iPadWidth) + allTextures.Length);
			_AppendInfo("AudioClips: ".PadRight(iPadWidth) + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
			_AppendInfo("Meshes: ".PadRight(iPadWidth) + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
			_AppendInfo("Materials: ".PadRight(iPadWidth) + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
			_AppendInfo("GameObjects: ".PadRight(iPadWidth) + allGameObjects.Length);
			_AppendInfo("Components: ".PadRight(iPadWidth) + allComponents.Length);

			_AppendSeparator();

			iPadWidth = "Profiler.usedHeapSize: ".Length;

			// Reports process private bytes, the managed heap without forcing a collection, and
			// Unity's used heap size.
			System.Diagnostics.Process process = System.Diagnostics.Process.GetCurrentProcess ();
			_AppendInfo("PrivateMemorySize64: ".PadRight(iPadWidth) + _MemorySizeToString(process.PrivateMemorySize64));
			_AppendInfo("GC.GetTotalMemory: ".PadRight(iPadWidth) + _MemorySizeToString(GC.GetTotalMemory(false)));
			_AppendInfo("Profiler.usedHeapSize: ".PadRight(iPadWidth) + _MemorySizeToString(Profiler.usedHeapSize));

			if(MProfile.recordings.Count > 0)
				_AppendProfilerRecords();
		}

		m_GUIContent.text = m_sInfo.ToString();
	}

	private void _AppendProfilerRecords()
	{
		_AppendSeparator();

		int iPad = 10;

		_AppendInfo("Total".PadRight(iPad));
		_ConcatInfo("MS/frame".PadRight(iPad));
		_ConcatInfo("Calls/fra".PadRight(iPad));
		_ConcatInfo("MS/call".PadRight(iPad));
		_ConcatInfo("Label");

		// Sorts by accumulated seconds, largest first.
		MProfile.recordingKeys.Sort(delegate(string firstKey, string nextKey) 
		{
			return MProfile.recordings[nextKey].Seconds.CompareTo(MProfile.recordings[firstKey].Seconds);
		});
		List<string> deleteList = new List<string>();
		foreach(string key in MProfile.recordingKeys)
		{
			ProfilerRecording recording = MProfile.recordings[key];

			// Labels with no calls since the last report are removed after the loop, because the
			// dictionary and list cannot change while being enumerated.
			if(recording.Count <= 0)
			{
				deleteList.Add(key);
				continue;
			}

			float totalMS = recording.Seconds * 1000;
			// Example: 0.3 s over a 1.5 s interval with 90 frames and 45 calls gives 20%, 3.333
			// ms/frame, 0.5 calls/frame and 6.6667 ms/call.
			float percent = totalMS * 100 / (m_fTotalSec * 1000);
			float msPerFrame = totalMS/m_iFrames;
			float msPerCall = totalMS/recording.Count;
			float callsPerFrame = (float)recording.Count/(float)m_iFrames;

			_AppendInfo((percent.ToString("0.000") + "%").PadRight(iPad));
			_ConcatInfo((msPerFrame.ToString("0.000") + "ms").PadRight(iPad));
			_ConcatInfo(callsPerFrame.ToString("0.000").PadRight(iPad));
			_ConcatInfo((msPerCall.ToString("0.0000") + "ms").PadRight(iPad));
			_ConcatInfo(recording.id);

			// Resets each recording after it is printed, so every report covers one interval only.
			recording.Reset();
		}
		foreach(string key in deleteList)
		{
			MProfile.recordings.Remove(key);
			MProfile.recordingKeys.Remove(key);
		}
	}

	private void _AppendGraphicSystemInfo()
	{
		_AppendSeparator();

        int iPad = "RenderTargetFormat ARGB1555: ".Length;
		_AppendInfo("graphicsMemorySize:".PadRight(iPad) + SystemInfo.graphicsMemorySize);
        _AppendInfo("graphicsDeviceName:".PadRight(iPad) + SystemInfo.graphicsDeviceName);
        _AppendInfo("graphicsDeviceVendor:".PadRight(iPad) + SystemInfo.graphicsDeviceVendor);
        _AppendInfo("graphicsDeviceID:".PadRight(iPad) + SystemInfo.graphicsDeviceID);
        _AppendInfo("graphicsDeviceVendorID:".PadRight(iPad) + SystemInfo.graphicsDeviceVendorID);
        _AppendInfo("graphicsDeviceVersion:".PadRight(iPad) + SystemInfo.graphicsDeviceVersion);
        _AppendInfo("graphicsShaderLevel:".PadRight(iPad) + SystemInfo.graphicsShaderLevel);
        _AppendInfo("graphicsPixelFillrate:".PadRight(iPad) + SystemInfo.graphicsPixelFillrate);
        _AppendInfo("supportsShadows:".PadRight(iPad) + SystemInfo.supportsShadows);
        _AppendInfo("supportsRenderTextures:".PadRight(iPad) + SystemInfo.supportsRenderTextures);
        _AppendInfo("supportsImageEffects:".PadRight(iPad) + SystemInfo.supportsImageEffects);
        _AppendInfo("supportsVertexPrograms:".PadRight(iPad) + SystemInfo.supportsVertexPrograms);
        _AppendInfo("RenderTargetFormat ARGB1555:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB1555));
        _AppendInfo("RenderTargetFormat ARGB32:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32));
        _AppendInfo("RenderTargetFormat ARGB4444:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444));
        _AppendInfo("RenderTargetFormat ARGBHalf:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf));
        _AppendInfo("RenderTargetFormat Default:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Default));
        _AppendInfo("RenderTargetFormat Depth:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth));
        _AppendInfo("RenderTargetFormat RGB565:".PadRight(iPad) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565));
    }

	private void OnGUI()
	{
		GUI.depth = m_iGUIDepth;
		if(m_bActive)
		{
			if(m_GUIStyle == null)
			{
				// Built lazily inside OnGUI, where GUI.skin can be read, and reused from then on.
				m_GUIStyle = new GUIStyle(GUI.skin.GetStyle("box"));
				m_GUIStyle.wordWrap = true;
				m_GUIStyle.alignment = TextAnchor.LowerLeft;
				m_GUIStyle.normal.textColor = Color.white;
				m_GUIStyle.font = CUICommon.GetFont("CONSOLA");
			}
			
			float iMinWidth, iMaxWidth;
			m_GUIStyle.CalcMinMaxWidth(m_GUIContent, out iMinWidth, out iMaxWidth);
			// The window takes the widest unwrapped text width, and its height is computed for
			// that width.
			m_rWindowRect.width = iMaxWidth;
			m_rWindowRect.height = m_GUIStyle.CalcHeight(m_GUIContent, iMaxWidth);

			// The window has no title or style; it only supplies dragging, and the label drawn
			// over the same rect shows the text.
			m_rWindowRect = GUI.Window(m_iWindowID, m_rWindowRect, _WindowFunc, string.Empty, GUIStyle.none);

			GUI.Label(m_rWindowRect, m_sInfo.ToString(), m_GUIStyle);

			if(GUI.Button(new Rect(m_rWindowRect.xMax, m_rWindowRect.yMin, 22, 22),
			               m_bDetail ? "-" : "+"))
			{
				// Toggling detail rebuilds the text at once instead of waiting for the next
				// interval.
				m_bDetail = !m_bDetail;
				_OnInterval();
			}
		}
	}

	private void _WindowFunc(int iWindowID) 
	{ 
		GUI.depth = -2147483647;
	    GUI.DragWindow();
	} 

	private void _ClearInfo()
	{
		m_sInfo.Remove(0, m_sInfo.Length);
	}

	private void _SetInfo(string sInfo)
	{
		_ClearInfo();
		m_sInfo.Append(sInfo);
	}

	private void _ConcatInfo(string sInfo)
	{
		m_sInfo.Append(sInfo);
	}

	private void _AppendInfo(string sInfo)
	{
		// Starts a new line; _ConcatInfo continues the current one.
		m_sInfo.AppendFormat("\n{0}", sInfo);
	}

	private void _AppendSeparator()
	{
		// Produces a newline followed by 49 '=' characters.
		m_sInfo.Append("\n".PadRight(50, '='));
	}

	public static void Active(bool bActive)
	{
		CDaemon<MProfile>.Instance._Active(bActive);
	}

	private void _Active(bool bActive)
	{
		// Assigns the flag, then clears all recordings when it became false.
		if(!(m_bActive = bActive))
		{
			_ClearRecordings();
		}
	}

	public static void Begin(string id)
	{
		if(!m_bActive)
			return;

		// The first Begin for a label creates its recording and adds it to the sort list.
		if(!recordings.ContainsKey(id))
		{
			recordings[id] = new ProfilerRecording(id);
			recordingKeys.Add(id);
		}
		recordings[id].Start();
	}

	public static void End(string id)
	{
		if(!m_bActive)
			return;

		// Needs a prior Begin for this id since the last clear; otherwise the dictionary indexer
		// throws KeyNotFoundException.
		recordings[id].Stop();
	}

	private void _Create()
	{
	}

	private void _ClearRecordings()
	{
		recordings.Clear();
		recordingKeys.Clear();
	}

	private string _MemorySizeToString(long lBytes)
	{
		// Integer division gives whole KB, with group separators from the current culture: 2097152
		// becomes "2,048 KB (2,097,152 Bytes)".
		return (lBytes/1024).ToString("N0") + " KB (" + lBytes.ToString("N0") + " Bytes)";
	}
}
