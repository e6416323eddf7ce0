/*
 * A console overlay for debug builds only, drawn with immediate-mode GUI. It slides down from the
 * top of the screen through swipes, drags, Toggle or Focus, and shows CommandLine.log above a text
 * field whose input goes to CommandLine.Execute. It keeps a capped history of inputs and offers
 * completions from CommandLine.AutoCompleteCommand. Update counts frames per second, polls NGUI
 * input focus, scales named bones and reads the touch keyboard; it also maps P, [, ] and \ to
 * CommandLine's global time scale. The open, close and drag coroutines share guiRect.height, and
 * Toggle stops all coroutines before starting one. Watch results from CommandLine.watchHandler
 * show in a separate draggable window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

public class CommandLineUI : CDaemon<CommandLineUI>
{
	#region members
	public bool visible
	{
		get
		{
			return _visible;
		}
		// Setting true outside a debug build leaves the console hidden.
		private set
		{
			_visible = value && Debug.isDebugBuild;
		}
	}

	/// <summary>
	/// A lower GUI.depth draws on top, so this keeps the console above nearly every other OnGUI.
	/// </summary>
	[HideInInspector]
	public int guiDepth = int.MinValue + 1;
	/// <summary>
	/// Height is the open height of the console, animated by the coroutines, and yMax is where the
	/// drag handle sits; OnGUI resets the width on every event.
	/// </summary>
	Rect guiRect = new Rect();

	/// <summary>
	/// dragged is true while OnDragged runs; opened is true while OnOpened animates, which stops
	/// OnDragged from collapsing the console at release.
	/// </summary>
	bool dragged;
	bool opened;

	bool drawFps;

	bool autoFocus;
	public string input = string.Empty;
	bool focused;
	int maxInputHistoryCount = 100;
	/// <summary>
	/// inputHistoryIndex equals inputHistory.Count after each run, a position past the last entry
	/// where Down yields an empty input.
	/// </summary>
	List<string> inputHistory = new List<string>();
	Vector2 scrollPosition;
	int inputHistoryIndex;

	bool _visible;

	GUIStyle dragHandleStyle;
	float dragHandleHeight = 9f;

	GUIStyle consoleStyle;

	// start of watch feature
	Rect watchWindowRect;
	/// <summary>
	/// Commands closed with the window's x button; the watch handler no longer updates any command
	/// listed here.
	/// </summary>
	List<string> removeWatchList = new List<string>();
	Dictionary<string, string> watchList = new Dictionary<string, string>();
	bool clickWatchWindow;
	bool dragWatchWindow;
	// end of watch feature

	// fps
	bool bigHead;
	/// <summary>
	/// Names of Transforms to scale in big head mode, and the uniform scale each gets.
	/// </summary>
	Dictionary<string, float> bigHeadScale = new Dictionary<string, float>()
	{
		{"Head", 2.6f}, {"LeftHand", 1.8f}, {"RightHand", 1.8f}, {"LeftFoot", 1.5f}, {"RightFoot", 1.5f}
	};
	GUIStyle fpsStyle;
	float fps;
	float startTime;
	int frames;

	// playback control
	GUIStyle playbackStyle;
	Color translucence = new Color(1f, 1f, 1f, 0.5f);
	/// <summary>
	/// {0} is the font size and {1} the line break placed between the key descriptions.
	/// </summary>
	string playbackUsage = "<size={0}><b>\"P\"</b> : Pause/Play{1}<b>\"[\"</b> : Slow down{1}<b>\"]\"</b> : Speed up{1}<b>\"\\\"</b> : Step</size>";
	/// <summary>
	/// Frames left before a step pauses again; zero when no step is pending.
	/// </summary>
	float pressFrames;
	float keyDownTime;
	float displayTime;

	// gui usage for NGUI
	bool hasModal;
	float checkNguiTime;
	/// <summary>
	/// Static field read by reflection; null when Type.GetType finds no UICamera, which turns off
	/// the poll in Update.
	/// </summary>
	FieldInfo nguiInputHasFocus = Type.GetType("UICamera") != null ? Type.GetType("UICamera").GetField("inputHasFocus") : null;
	bool nguiInputFocused;

	// auto complete
	bool keyboardDone;
	/// <summary>
	/// Set by Return in OnGUI or by Done on the touch keyboard in Update, and cleared by OnGUI
	/// after it runs the input.
	/// </summary>
	bool keyDown;
	bool needDrawAutoComplete;
	bool clickAutoComplete;
	int autoCompleteIndex;
	/// <summary>
	/// Index in input where the word being completed begins; the chosen completion replaces
	/// everything from here on.
	/// </summary>
	int autoCompleteStart;
	List<string> autoCompleteList = new List<string>();
	Vector2 autoCompletePosition;
	Vector2 autoCompleteScroll;
	GUIStyle autoCompleteStyle;
	bool autoCompleteDragged;

	string lastLog = string.Empty;
	string lastInput = string.Empty;

	static TouchScreenKeyboard _keyboard;
	/// <summary>
	/// A keyboard opens on first access; setting null makes the next access open a new one.
	/// </summary>
	static TouchScreenKeyboard keyboard
	{
		get
		{
			return _keyboard ?? (_keyboard = TouchScreenKeyboard.Open(null));
		}
		set
		{
			_keyboard = value;
		}
	}

	/// <summary>
	/// Reading this opens a touch keyboard if none is held.
	/// </summary>
	public static string keyboardDebug
	{
		get
		{
			var keyboard = CommandLineUI.keyboard;
			return keyboard == null ? "null" : string.Format("\n\tactive: {0}\n\tdone: {1}\n\ttext: \"{2}\"\n\twasCanceled: {3}", keyboard.active, keyboard.done, keyboard.text, keyboard.wasCanceled);
		}
	}

	Coroutine typingAnimationCoroutine;
	#endregion
	#region properties

	static float guiScale = 1f;
	public static float GuiScale
	{
		get
		{
			return guiScale;
		}
	}

	/// <summary>
	/// Scales x and y by guiScale, so GUI units are screen pixels divided by guiScale.
	/// </summary>
	static Matrix4x4 guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiScale, guiScale, 1f));
	public static Matrix4x4 GuiMatrix
	{
		get
		{
			return guiMatrix;
		}
	}

	public static bool DrawFPS
	{
		get
		{
			return Instance.drawFps;
		}
	}
	#endregion

	public static void SetUIScale(float scale)
	{
		guiScale = scale;

		guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiScale, guiScale, 1f));
	}

	#region API
	/// <summary>
	/// Returns visibility as it was before the call: opening waits a frame and OnClosed yields
	/// before hiding. For example, a closed console returns false.
	/// </summary>
	public bool Toggle()
	{
		// Ends any running open, close or drag animation so that two of them never set
		// guiRect.height at once.
		StopAllCoroutines();

		dragged = opened = false;

		if (!visible)
		{
			// Opens to half the screen height and makes OnGUI request keyboard focus for the text
			// field.
			CDaemon.CallAfterOneFrame(() => {
				StartCoroutine(OnOpened(0.5f));
				focused = false;
				autoFocus = true;
			});
		}
		else
		{
			StartCoroutine(OnClosed());
		}

		return visible;
	}

	/// <summary>
	/// Opens the console if it is closed, optionally types command into it, and asks for focus a
	/// frame later.
	/// </summary>
	public void Focus(string command = null, float duration = 0.3f)
	{
		if (!visible)
		{
			Toggle();
		}

		if (command != null)
		{
			if (typingAnimationCoroutine != null)
			{
				StopCoroutine(typingAnimationCoroutine);
				typingAnimationCoroutine = null;
			}
			typingAnimationCoroutine = StartCoroutine(TypingAnimation(command, duration));
		}

		CDaemon.CallAfterOneFrame(() => {
			focused = false;
			autoFocus = true;
		});
	}

	/// <summary>
	/// Reveals text over duration seconds of unscaled time. For "help" with 0.3 s, at 0.15 s
	/// Lerp(0, 4, 0.5) gives 2, so "he" shows. keyboard.text is set too so that Update, which
	/// copies it into input on touch screens, does not undo the typing. lastInput follows input
	/// while typing, so completions are looked up only for the full text.
	/// </summary>
	IEnumerator TypingAnimation(string text, float duration)
	{
		input = lastInput = string.Empty;
		autoCompleteList.Clear();

		if (!string.IsNullOrEmpty(text))
		{
			var timePassed = 0f;
			while (timePassed < duration)
			{
				input = lastInput = keyboard.text = text.Substring(0, (int)Mathf.Lerp(0f, text.Length, timePassed / duration));
				yield return null;
				timePassed += Time.unscaledDeltaTime;
			}

			input = keyboard.text = text;
		}

		yield return null;

		typingAnimationCoroutine = null;
	}
	#endregion

	#region callbacks
	void Awake()
	{
		// A disabled component gets no Update or OnGUI, so outside debug builds the console does
		// nothing.
		enabled = Debug.isDebugBuild;

		if (enabled)
		{
			// Init GUIStyles
			dragHandleStyle = new GUIStyle()
			{
				alignment = TextAnchor.LowerCenter
			};
			consoleStyle = new GUIStyle()
			{
				padding = new RectOffset(4, 4, 4, 4),
			};
			fpsStyle = new GUIStyle()
			{
				fontSize = 36,
				alignment = TextAnchor.UpperRight
			};
			playbackStyle = new GUIStyle()
			{
				fontSize = 15,
				alignment = TextAnchor.UpperLeft
			};
			autoCompleteStyle = new GUIStyle()
			{
				alignment = TextAnchor.MiddleLeft,
				padding = new RectOffset(0, 6, 3, 3),
				normal = new GUIStyleState()
				{
					textColor = new Color(0.6f, 0.6f, 0.6f)
				},
				active = new GUIStyleState()
				{
					textColor = new Color(0.9f, 0.9f, 0.9f),
					background = GUIExt.transparentPixel
				},
				hover = new GUIStyleState()
				{
					textColor = new Color(0.8f, 0.8f, 0.8f),
					background = GUIExt.transparentPixel
				}
			};
		}
	}

	void Start()
	{
		Action setUIScale = () => {
			// One GUI unit per 132 dpi, never below 1. For example, 264 dpi on a touch screen
			// gives a scale of 2, and without touch the scale stays 1.
			SetUIScale(guiScale = Mathf.Max(1f, (Screen.logicalDpi > 1f && Input.touchSupported ? Screen.logicalDpi : 132f) / 132f));
		};
		Screen.onSetResolution += setUIScale;
		setUIScale();

		Swipe.Instance.eventHandler += (Swipe swipe) =>
		{
			// Swipe positions are in pixels and guiRect is in GUI units, so the start is divided
			// by guiScale.
			var guiStartPosY = swipe.startPosition.y / guiScale;
			var guiLimitY = guiRect.yMax;

			// skip if dragging
			if (hasModal || autoCompleteDragged || dragWatchWindow)
			{
				return;
			}

			if (!dragged && swipe.state == Swipe.states.touch_moved)
			{
				// handle drag
				if ((!visible && guiStartPosY > -15f && guiStartPosY < 50f)
					|| (visible && guiStartPosY > guiLimitY - 50f && guiStartPosY < guiLimitY + 50f))
				{
					if (Mathf.Abs(swipe.angle) > 45f && Mathf.Abs(swipe.angle) < 135f)
					{
						StartCoroutine(OnDragged());
						return;
					}
				}
			}

			// handle swipe
			if (swipe.swiped && swipe.swipeAngle > 30f && swipe.swipeAngle < 150f)
			{
				if (dragged || (!visible && guiStartPosY <= 50f))
				{
					StartCoroutine(OnOpened(1f));
					return;
				}
			}
			else if (swipe.swiped && swipe.swipeAngle < -30f && swipe.swipeAngle > -150f)
			{
				if (dragged || (visible && guiStartPosY >= guiLimitY - 50f && guiStartPosY < guiLimitY + 50f))
				{
					StartCoroutine(OnClosed());
				}
			}
		};

		CommandLine.watchHandler = (string command, string output) => {
			if (watchList.Count == 0)
			{
				// The first watch item puts the window at the top left at 80% of the console
				// width.
				watchWindowRect.x = watchWindowRect.y = 0;
				watchWindowRect.width = guiRect.width * 0.8f;
			}

			CDaemon.CallOnFrameEnd(() => {
				if (!removeWatchList.Contains(command))
				{// update the watch item unless it was removed
					watchList[command] = output;
				}
			});
		};

		// Returns true for names this class handles; false lets the command go to other handlers.
		CommandLine.commandHandler += (string[] command) => {
			switch (command[0].ToLower())
			{
				case "fps":
				{
					drawFps = !drawFps;
					break;
				}
				case "bighead":
				case "dato":
				{
					Debug.Log("bighead " + ((bigHead = !bigHead) ? "on" : "off"));
					break;
				}
				case "watch":
				case "w":
				{
					// "watch a b" watches "a b"; a bare "watch" clears every item.
					if (command.Length > 1)
					{
						Watch(string.Join(" ", command.Skip(1).ToArray()));
					}
					else
					{
						watchList.Clear();
					}
					break;
				}
				case "?":
				{
					CommandLine.Help("fps", "Show or hide FPS.");
					CommandLine.Help("bighead | dato", "Switch the \"big head mode\" on or off.");
					CommandLine.Help("watch | w", "Watch the script by reflection");
					break;
				}
				default:
				{
					return false;
				}
			}
			return true;
		};

		CommandLine.Initialize();
	}

	void Update()
	{
		// fps: the frames of each second of real time
		++frames;
		if (Time.realtimeSinceStartup >= startTime + 1f)
		{
			// For example, 58 frames over 1.02 s give 56.9.
			fps = frames / (Time.realtimeSinceStartup - startTime);
			startTime = Time.realtimeSinceStartup;
			frames = 0;
		}

		// NGUI's input focus is read by reflection twice a second.
		if (nguiInputHasFocus != null && Time.realtimeSinceStartup >= checkNguiTime)
		{
			nguiInputFocused = (bool)nguiInputHasFocus.GetValue(null);
			checkNguiTime = Time.realtimeSinceStartup + 0.5f;
		}

		if (bigHead)
		{
			// Every frame, searches all Transforms; for example, each one named "Head" gets a
			// localScale of 2.6 on each axis.
			foreach (var bone in FindObjectsOfType<Transform>().Where(x => bigHeadScale.ContainsKey(x.name)))
			{
				bone.localScale = Vector3.one * bigHeadScale[bone.name];
			}
		}

		// Touch screens type through the on-screen keyboard, whose Done runs the input as Return
		// does.
		if (visible && Input.touchSupported)
		{
			input = keyboard.text;
			// The OR keeps a Return already recorded this frame.
			keyDown |= keyboardDone = keyboard.done;
			if (keyboardDone)
			{
				// The next access opens a fresh keyboard.
				keyboard = null;
			}
		}

		// A step ("\") pauses again once its frame has run, or, with the key held over half a
		// second, once the key is released.
		if (pressFrames > 0f && !(Input.GetKey(KeyCode.Backslash) && Time.realtimeSinceStartup > keyDownTime + 0.5f) && --pressFrames <= 0f)
		{
			CommandLine.GlobalTimeScale(0f);
		}

		// playback control, unless the keyboard types into the console or an NGUI input
		if (!focused && !nguiInputFocused && (Input.GetKeyDown(KeyCode.P) || Input.GetKeyDown(KeyCode.LeftBracket) || Input.GetKeyDown(KeyCode.RightBracket) || Input.GetKeyDown(KeyCode.Backslash)))
		{
			keyDownTime = Time.realtimeSinceStartup;
			// The usage shows for three seconds after each playback key.
			displayTime = keyDownTime + 3f;

			if (Input.GetKeyDown(KeyCode.P))
			{
				// P switches between 0 and 1. [ halves and ] doubles the scale, for example 1 →
				// 0.5 → 0.25. A scale of 0 stays 0 under both.
				CommandLine.GlobalTimeScale(CommandLine.globalTimeScale == 0f ? 1f : 0f);
			}
			else if (Input.GetKeyDown(KeyCode.LeftBracket))
			{
				CommandLine.GlobalTimeScale(CommandLine.globalTimeScale * 0.5f);
			}
			else if (Input.GetKeyDown(KeyCode.RightBracket))
			{
				CommandLine.GlobalTimeScale(CommandLine.globalTimeScale * 2f);
			}
			else
			{
				// The scale of 1 applies a frame later, so one frame runs before the pause.
				CommandLine.GlobalTimeScale(1f);
				// A quick press runs one frame: the next Update drops pressFrames to 0 and pauses.
				// A press held over 0.5 s skips the decrement until the key is released.
				pressFrames = 1f;
			}
		}
	}

	void OnGUI()
	{
		var e = Event.current;
		GUI.depth = guiDepth;
		GUI.matrix = GuiMatrix;
		guiRect.width = Screen.width / guiScale;
		// True only when the text field, named after this class, has keyboard focus.
		focused = visible && GUI.GetNameOfFocusedControl() == GetType().Name;
		// Cleared on each event and set again below if a scroll view or the watch window is
		// dragged.
		autoCompleteDragged = dragWatchWindow = false;

		if (drawFps)
		{
			GUI.Label(new Rect(0f, 0f, guiRect.width, fpsStyle.fontSize), fps.ToString("0.0"), fpsStyle);
		}

		if (Time.realtimeSinceStartup < displayTime)
		{
			GUI.color = translucence;
			GUI.Label(new Rect(4f, guiRect.yMax + dragHandleHeight, guiRect.width, 100f), string.Format(playbackUsage, playbackStyle.fontSize, "\n"), playbackStyle);
			GUI.color = Color.white;
		}

		// A press on the watch window is the window's, not the console's drawn beneath it.
		if (e.type == EventType.MouseDown)
		{
			clickWatchWindow = watchList.Count > 0 && watchWindowRect.Contains(e.mousePosition);
		}

		if (visible)
		{
			// Disables the console's controls for that mouse down, so a press on the watch window
			// does not reach them.
			GUI.enabled = !(clickWatchWindow && e.type == EventType.MouseDown);
			GUI.Label(new Rect(guiRect.x, guiRect.yMax, guiRect.width, dragHandleHeight), "=", dragHandleStyle);

			// Return (or Done on the touch keyboard) runs the input and keeps it in the history;
			// Up and Down recall it.
			if (focused && e.type == EventType.KeyDown)
			{
				keyDown |= e.keyCode == KeyCode.Return;
				// With history [a, b] and index 2: Up shows b, then a; Down shows b, then empty at
				// index 2.
				if (e.keyCode == KeyCode.UpArrow && inputHistoryIndex > 0)
				{
					input = inputHistory[--inputHistoryIndex];
				}
				else if (e.keyCode == KeyCode.DownArrow && inputHistoryIndex < inputHistory.Count)
				{
					input = ++inputHistoryIndex < inputHistory.Count ? inputHistory[inputHistoryIndex] : string.Empty;
				}
			}
			// Empty input is not run. Once history holds 101 entries, the oldest is dropped.
			if (keyDown && input.Length > 0)
			{
				inputHistory.Add(input);
				if (inputHistory.Count > maxInputHistoryCount)
				{
					inputHistory.RemoveAt(0);
				}
				inputHistoryIndex = inputHistory.Count;
				CommandLine.Execute(input);
				input = string.Empty;
			}
			keyDown = false;

			// auto complete, looked up whenever the input changes
			if (input != lastInput)
			{
				lastInput = input;
				// Passed by ref starting at the input's end; AutoCompleteCommand may move it to
				// where the completed word begins.
				autoCompleteStart = input.Length;
				autoCompleteList = new List<string>(CommandLine.AutoCompleteCommand(input, ref autoCompleteStart));
				needDrawAutoComplete = autoCompleteList.Count > 0;
			}

			// New log lines scroll the view to its end.
			if (lastLog != CommandLine.log)
			{
				lastLog = CommandLine.log;
				scrollPosition.y = float.MaxValue;
			}

			GUILayout.BeginArea(guiRect, consoleStyle);
			scrollPosition = GUILayoutExt.BeginScrollView(scrollPosition);
			GUILayout.Label(lastLog);
			GUILayoutExt.EndScrollView();
			// Names the TextField below so that focused and autoFocus can find it.
			GUI.SetNextControlName(GetType().Name);
			input = GUILayout.TextField(input);
			if (e.type == EventType.Repaint)
			{
				// The last layout rect is valid only during Repaint; its top-left corner is the
				// text field's position.
				autoCompletePosition = GUILayoutUtility.GetLastRect().position;
			}
			GUILayout.EndArea();

			// Asks for the keyboard until the text field has it.
			if (autoFocus)
			{
				GUI.FocusControl(GetType().Name);
				// Stops requesting focus once the field has it.
				autoFocus = !(focused = GUI.GetNameOfFocusedControl() == GetType().Name);
			}

			// The completions open above the text field; a tap on one puts it in place of the word
			// being typed.
			if (needDrawAutoComplete)
			{
				// The list spans from the console's top down to the text field's top, starting at
				// the field's left edge.
				GUILayout.BeginArea(new Rect(autoCompletePosition.x, guiRect.y, guiRect.width - autoCompletePosition.x, autoCompletePosition.y));
				autoCompleteScroll = GUILayoutExt.BeginScrollView(autoCompleteScroll);
				for (var i = 0; i < autoCompleteList.Count; ++i)
				{
					if (GUILayout.Button(autoCompleteList[i], autoCompleteStyle))
					{
						autoCompleteIndex = i;
						clickAutoComplete = true;
					}
				}
				GUILayoutExt.EndScrollView();
				autoCompleteDragged = GUILayoutExt.lastScrollView.dragged;
				GUILayout.EndArea();
			}
			if (clickAutoComplete)
			{
				// For example, input "call Fo" with start 5 and the choice "Foo" becomes "call
				// Foo". Focus is requested again because the button press took it.
				input = input.Substring(0, autoCompleteStart) + autoCompleteList[autoCompleteIndex];
				clickAutoComplete = false;
				autoFocus = true;
			}
			GUI.enabled = true;
		}

		// start of watch feature
		if (watchList.Count > 0)
		{
			watchWindowRect = GUILayoutExt.Window(GetInstanceID(), watchWindowRect, id => {
				foreach (var item in watchList)
				{
					GUILayout.BeginHorizontal();
					if (GUILayout.Button("x"))
					{
						removeWatchList.Add(item.Key);
					}
					GUILayout.Label(item.Value);
					GUILayout.EndHorizontal();
				}
				GUILayoutExt.DragWindow();
			}, "watch");
			// The swipe handler leaves the console alone while the window is dragged.
			dragWatchWindow = GUILayoutExt.windowView.dragged;
			// Removal waits until the window's foreach over watchList has finished, since changing
			// a Dictionary during enumeration throws.
			removeWatchList.ForEach(x => watchList.Remove(x));
		}
		// end of watch feature
	}
	#endregion

	#region coroutines
	/// <summary>
	/// offset keeps the handle the same distance from the finger. For example, height 300 and start
	/// y 290 give an offset of 10, and a finger at 400 gives a height of 410. The height is clamped
	/// between -dragHandleHeight and the screen height less the handle. On release, a height under
	/// 18 collapses the console unless OnOpened is running.
	/// </summary>
	IEnumerator OnDragged()
	{
		visible = dragged = true;

		var offset = guiRect.height - Swipe.Instance.startPosition.y / guiScale;
		while (Swipe.Instance.state >= Swipe.states.touch_moved && Swipe.Instance.state <= Swipe.states.mouse_drag)
		{
			guiRect.height = Swipe.Instance.currentPosition.y / guiScale + offset;

			if (guiRect.height < -dragHandleHeight)
			{
				guiRect.height = -dragHandleHeight;
			}
			else if (guiRect.height > Screen.height / guiScale - dragHandleHeight)
			{
				guiRect.height = Screen.height / guiScale - dragHandleHeight;
			}

			yield return null;
		}

		if (guiRect.height < dragHandleHeight * 2f && !opened)
		{
			guiRect.height = 0f;
			visible = false;
		}

		dragged = false;
	}

	/// <summary>
	/// Runs on real time, so it also animates while the time scale is 0. On a screen 1000 units
	/// tall, a ratio of 0.5 targets 500, and a ratio of 1 targets 991 so that the handle stays
	/// visible.
	/// </summary>
	IEnumerator OnOpened(float heightRatio = 1f)
	{
		heightRatio = Mathf.Clamp(heightRatio, 0f, 1f);

		visible = opened = true;

		var duration = 0.2f;
		var startTime = Time.realtimeSinceStartup;
		var fullHeight = Screen.height / guiScale;
		var fromHeight = guiRect.height;
		var toHeight = Mathf.Min(fullHeight * heightRatio, fullHeight - dragHandleHeight);

		while (Time.realtimeSinceStartup < startTime + duration)
		{
			var p = (Time.realtimeSinceStartup - startTime) / duration;
			guiRect.height = Mathf.Lerp(fromHeight, toHeight, p);
			yield return null;
		}

		guiRect.height = toHeight;

		opened = false;
	}

	IEnumerator OnClosed()
	{
		// The first frame is yielded, so visible is still true when Toggle returns.
		yield return null;

		// Clears keyboard focus on the next OnGUI so the text field stops taking keys.
		CDaemon.onGUIOnce += () => {
			GUI.FocusControl(string.Empty);
		};

		var duration = 0.2f;
		var startTime = Time.realtimeSinceStartup;
		var fromHeight = guiRect.height;
		// At a height of -dragHandleHeight the handle sits just above the screen's top edge; only
		// then does the console hide.
		var toHeight = -dragHandleHeight;

		while (Time.realtimeSinceStartup < startTime + duration)
		{
			guiRect.height = Mathf.Lerp(fromHeight, toHeight, (Time.realtimeSinceStartup - startTime) / duration);
			yield return null;
		}

		guiRect.height = 0f;
		visible = false;
	}
	#endregion

	/// <summary>
	/// Returns CommandLine.Execute's result for a "call -w" with the given text.
	/// </summary>
	bool Watch(string command)
	{
		return CommandLine.Execute("call -w " + command);
	}
}
