/*
 * Polls Unity joystick input every frame into one flag per Button value, and maps game actions to
 * physical buttons with a layout chosen per controller. Init starts a coroutine that reads the
 * first joystick name about once a second. When that name changes, the coroutine rebuilds
 * ButtonMap and dPadMap, and it raises connectionListener on each connect or disconnect. Update
 * clears the flags and sets them again, from GetKeyDown for buttons and from an axis threshold for
 * axis directions. CheckKeyMapPress and the action helpers look up an action's mapped Button and
 * read its flag. In the Button enum, axis directions are minus/plus pairs that start at 21.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CGamePadController : CDaemon<CGamePadController>
{
    /// <summary>
    /// Toggled by the gamepad console command; when set, Update logs button downs and every axis
    /// direction past the threshold.
    /// </summary>
    public static bool debug;
    public static bool lockControl; // if true, no game pad mapping will succeed.

    /// <summary>
    /// An axis direction counts as pressed only when its signed value is strictly greater than
    /// this, so a reading of exactly 0.9 does not count.
    /// </summary>
    const double ITH = 0.9;

    private string[] m_JoystickNames;
    /// <summary>
    /// Indexed by Button value and sized TOTAL (41): buttons 0–19, the unused COUNT slot 20, and
    /// axis directions 21–40. NONE (42) falls outside the array.
    /// </summary>
    private bool[] m_bJoystickButtonDown = new bool[(int)Button.TOTAL];
    private bool m_bInitialize;

    private bool m_bJoystickConnected;

    private bool m_bKeyPress;
    private bool m_bAxisPress;
    /// <summary>
    /// Holds a Button as an int; it starts at 0, so GetLastPressedKey reports JOY0 before any
    /// press.
    /// </summary>
    private int m_iLastPressedKey;

    /// <summary>
    /// Entries are read by dPad in this order: negative x, positive x, negative y, positive y.
    /// While all four are NONE, dPad is a zero vector.
    /// </summary>
    static Button[] dPadMap = new[] { Button.NONE, Button.NONE, Button.NONE, Button.NONE };

    /// <summary>
    /// _ButtonMapping fills nine actions; EBUTTON_DRINK_REDPOTION and EBUTTON_TEST get an entry
    /// only through SetKey.
    /// </summary>
    Dictionary<EKeyMap, Button> ButtonMap = new Dictionary<EKeyMap, Button>();

    #region API 확장

    /// <summary>
    /// 조이스틱 연결 상태 변화 이벤트(연결 : true)
    /// </summary>
    public static event Action<bool> connectionListener;
    /// <summary>
    /// 조이스틱 연결[false -> true]을 확인한 타임스탬프.
    /// </summary>
    public static float connectedTimestamp { get; private set; }

    public static Vector2 dPad
    {
        get
        {
            // Each component is the positive source's magnitude minus the negative source's. With
            // the wired Xbox layout, a 7th axis at +1 gives Magnitude(AXIS_7_PLUS) = 1 at index 2,
            // so y = 0 - 1 = -1.
            return new Vector2(
                Magnitude(dPadMap[1]) - Magnitude(dPadMap[0]),
                Magnitude(dPadMap[3]) - Magnitude(dPadMap[2])
                );
        }
    }

    public static Vector2 stick
    {
        get
        {
            // Reads the two named axes directly, bypassing ButtonMap and the ITH threshold.
            return new Vector2(
                Input.GetAxis("X axis"),
                Input.GetAxis("Y axis")
                );
        }
    }

    public enum EKeyMap
    {
        EBUTTON_START,
        EBUTTON_ATK,
        EBUTTON_SKILL,
        EBUTTON_KNIGHT,
        EBUTTON_CHANGE,
        EBUTTON_DODGE,
        EBUTTON_DRINK_REDPOTION,
        EBUTTON_DRINK_REDPOTION_ALT,
        EBUTTON_DRINK_KNIGHTPOTION,
        EBUTTON_DRINK_SKILLPOTION,
        EBUTTON_TEST,
    }

    #endregion

    #region 유니티 메시지

    void Awake()
    {
        CDaemon<MProfile>.Create();

        // The checker raises connectionListener without a null check, and this subscriber means
        // the event is not null when it does.
        connectionListener += connected => Debug.Log(string.Format("Joystick {0}!", connected ? "connected" : "disconnected"));

        CommandLine.commandHandler += cmd =>
        {
            // Only the first word is lowercased; the "info" argument is compared case-sensitively.
            switch (cmd[0].ToLower())
            {
                case "gamepad":
                case "joypad":
                case "joystick":
                case "joy":
                    if (cmd.Length == 1) Debug.Log("gamepad debug " + ((debug = !debug) ? "on" : "off"));
                    else if (
                        cmd.Length == 2
                        && cmd[1] == "info"
                        )
                    {
                        int n = 0;
                        // m_JoystickNames is refreshed by the checker coroutine, so this lists the
                        // names from the last once-per-second poll.
                        if (m_JoystickNames.Length == 0)
                            Debug.Log("Joysticks not found");
                        else foreach (string joystick in m_JoystickNames)
                            Debug.Log(string.Format("[Joystick {0}]: {1}", ++n, joystick));
                    }
                    break;

                // Unrecognised commands return false. Any of the four aliases returns true, even
                // when its arguments match neither form.
                default: return false;
            }
            return true;
        };
    }

	// Use this for initialization
	public void Init () 
    {
		// With this guard, repeated calls start only one checker coroutine, including the lazy
		// call from _CheckKeyMapPress.
		if (m_bInitialize) return;

		Debug.Log("CGamePadController - Init()");

		StartCoroutine(_JoystickControllerChecker());

		m_bInitialize = true;
	}

    #endregion

    /// <summary>
    /// Each branch reassigns dPadMap and the same nine ButtonMap keys. A remap therefore overwrites
    /// SetKey changes to those keys and leaves other keys alone.
    /// </summary>
    private void _ButtonMapping(string joystickName)
    {
        // Lowercasing makes the substring tests case-insensitive. An empty name (no joystick)
        // matches none of them and gets the default layout, unless the platform is iOS.
        joystickName = joystickName.ToLower();
        
        // The iOS layout is chosen by platform alone, before any name test.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            dPadMap = new[] { Button.JOY7, Button.JOY5, Button.JOY4, Button.JOY6 };

            ButtonMap[EKeyMap.EBUTTON_START] = Button.JOY0;
            ButtonMap[EKeyMap.EBUTTON_ATK] = Button.JOY15;
            ButtonMap[EKeyMap.EBUTTON_SKILL] = Button.JOY13;
            ButtonMap[EKeyMap.EBUTTON_KNIGHT] = Button.JOY12;
            ButtonMap[EKeyMap.EBUTTON_CHANGE] = Button.JOY8;
            ButtonMap[EKeyMap.EBUTTON_DODGE] = Button.JOY14;
            ButtonMap[EKeyMap.EBUTTON_DRINK_REDPOTION_ALT] = Button.JOY9;
            ButtonMap[EKeyMap.EBUTTON_DRINK_KNIGHTPOTION] = Button.JOY10;
            ButtonMap[EKeyMap.EBUTTON_DRINK_SKILLPOTION] = Button.JOY11;
        }
        // PS3 버튼 매핑
        else if (joystickName.Contains("playstation(r)3"))
        {
            dPadMap = new[] { Button.JOY7, Button.JOY5, Button.JOY4, Button.JOY6 };

            ButtonMap[EKeyMap.EBUTTON_START] = Button.JOY3;
            ButtonMap[EKeyMap.EBUTTON_ATK] = Button.JOY15;
            ButtonMap[EKeyMap.EBUTTON_SKILL] = Button.JOY13;
            ButtonMap[EKeyMap.EBUTTON_KNIGHT] = Button.JOY12;
            ButtonMap[EKeyMap.EBUTTON_CHANGE] = Button.JOY10;
            ButtonMap[EKeyMap.EBUTTON_DODGE] = Button.JOY14;
            ButtonMap[EKeyMap.EBUTTON_DRINK_REDPOTION_ALT] = Button.JOY11;
            ButtonMap[EKeyMap.EBUTTON_DRINK_KNIGHTPOTION] = Button.JOY8;
            ButtonMap[EKeyMap.EBUTTON_DRINK_SKILLPOTION] = Button.JOY9;
        }

        // 360 wired     :   XBOX 360 For Windows (Controller)
        // 360 usb       :   Controller (XBOX 360 For Windows)
 
        else if (joystickName.Contains("xbox 360") && joystickName.Contains("windows"))
        {
            // This branch must stay ahead of the plain "xbox 360" test, because these names
            // contain that text too.
            dPadMap = new[] { Button.AXIS_6_MINUS, Button.AXIS_6_PLUS, Button.AXIS_7_PLUS, Button.AXIS_7_MINUS };
            ButtonMap[EKeyMap.EBUTTON_START] = Button.JOY7;
            ButtonMap[EKeyMap.EBUTTON_ATK] = Button.JOY2;
            ButtonMap[EKeyMap.EBUTTON_SKILL] = Button.JOY1;
            ButtonMap[EKeyMap.EBUTTON_KNIGHT] = Button.JOY3;
            ButtonMap[EKeyMap.EBUTTON_CHANGE] = Button.JOY4;
            ButtonMap[EKeyMap.EBUTTON_DODGE] = Button.JOY0;
            ButtonMap[EKeyMap.EBUTTON_DRINK_REDPOTION_ALT] = Button.JOY5;
            // These potion actions use the positive halves of the 9th and 10th axes, so they
            // register only while those axes exceed ITH.
            ButtonMap[EKeyMap.EBUTTON_DRINK_KNIGHTPOTION] = Button.AXIS_9_PLUS;
            ButtonMap[EKeyMap.EBUTTON_DRINK_SKILLPOTION] = Button.AXIS_10_PLUS;
        }
		else if (joystickName.Contains("xbox 360"))
		{
			// This layout has no D-pad source, so dPad stays zero.
			dPadMap = new[] { Button.NONE, Button.NONE, Button.NONE, Button.NONE };
			
			ButtonMap[EKeyMap.EBUTTON_START] = Button.JOY11;
			ButtonMap[EKeyMap.EBUTTON_ATK] = Button.JOY3;
			ButtonMap[EKeyMap.EBUTTON_SKILL] = Button.JOY1;
			ButtonMap[EKeyMap.EBUTTON_KNIGHT] = Button.JOY4;
			ButtonMap[EKeyMap.EBUTTON_CHANGE] = Button.JOY6;
			ButtonMap[EKeyMap.EBUTTON_DODGE] = Button.JOY0;
			ButtonMap[EKeyMap.EBUTTON_DRINK_REDPOTION_ALT] = Button.JOY7;
			ButtonMap[EKeyMap.EBUTTON_DRINK_KNIGHTPOTION] = Button.AXIS_3_PLUS;
			ButtonMap[EKeyMap.EBUTTON_DRINK_SKILLPOTION] = Button.AXIS_6_PLUS;
		}
		else if (joystickName.Contains("austgame") || joystickName.Contains("usb twin pad") || joystickName.Contains("usb pad"))
		{
			if( Application.platform == RuntimePlatform.Android )
			{
				
				// The Android and non-Android arrays differ only in their last two entries, which
				// swaps which half of the 6th axis counts as negative y.
				dPadMap = new[] {  Button.AXIS_5_MINUS, Button.AXIS_5_PLUS, Button.AXIS_6_MINUS, Button.AXIS_6_PLUS };
			}
			else
			{
				dPadMap = new[] { Button.AXIS_5_MINUS, Button.AXIS_5_PLUS, Button.AXIS_6_PLUS, Button.AXIS_6_MINUS };
			}
			
			ButtonMap[EKeyMap.EBUTTON_START] = Button.JOY8;
			ButtonMap[EKeyMap.EBUTTON_ATK] = Button.JOY3;
			ButtonMap[EKeyMap.EBUTTON_SKILL] = Button.JOY1;
			ButtonMap[EKeyMap.EBUTTON_KNIGHT] = Button.JOY0;
			ButtonMap[EKeyMap.EBUTTON_CHANGE] = Button.JOY6;
			ButtonMap[EKeyMap.EBUTTON_DODGE] = Button.JOY2;
			ButtonMap[EKeyMap.EBUTTON_DRINK_REDPOTION_ALT] = Button.JOY7;
			ButtonMap[EKeyMap.EBUTTON_DRINK_KNIGHTPOTION] = Button.JOY4;
			ButtonMap[EKeyMap.EBUTTON_DRINK_SKILLPOTION] = Button.JOY5;
		}
        else
        {
			dPadMap = new[] { Button.AXIS_5_MINUS, Button.AXIS_5_PLUS, Button.AXIS_6_MINUS, Button.AXIS_6_PLUS };
            ButtonMap[EKeyMap.EBUTTON_START] = Button.JOY11;
            ButtonMap[EKeyMap.EBUTTON_ATK] = Button.JOY3;
            ButtonMap[EKeyMap.EBUTTON_SKILL] = Button.JOY1;
            ButtonMap[EKeyMap.EBUTTON_KNIGHT] = Button.JOY4;
            ButtonMap[EKeyMap.EBUTTON_CHANGE] = Button.JOY6;
            ButtonMap[EKeyMap.EBUTTON_DODGE] = Button.JOY2;
            ButtonMap[EKeyMap.EBUTTON_DRINK_REDPOTION_ALT] = Button.JOY7;
            ButtonMap[EKeyMap.EBUTTON_DRINK_KNIGHTPOTION] = Button.AXIS_7_PLUS;
            ButtonMap[EKeyMap.EBUTTON_DRINK_SKILLPOTION] = Button.AXIS_8_PLUS;
        }
    }

    /// <summary>
    /// Runs until the component stops. Each pass updates the joystick names, remaps on a name
    /// change, reports connection edges, then waits about a second.
    /// </summary>
    private IEnumerator _JoystickControllerChecker()
    {
        string lastJoystickName = null;
        while (true)
        {
            m_JoystickNames = Input.GetJoystickNames();
            // Only the first slot is used, and an empty first name counts as no joystick.
            string joystickName = m_JoystickNames.Length > 0 && ! string.IsNullOrEmpty (m_JoystickNames[0])
                ? m_JoystickNames[0] : string.Empty;
            // lastJoystickName starts null, so the first pass always builds a mapping, even with
            // no joystick connected.
            if (joystickName != lastJoystickName) _ButtonMapping(lastJoystickName = joystickName);

            // The connected flag changes only on a transition, so connectionListener fires once
            // per connect and once per disconnect, not on every poll.
            if (!m_bJoystickConnected && m_JoystickNames.Length > 0 && !string.IsNullOrEmpty(m_JoystickNames[0]))
            {
                connectedTimestamp = Time.realtimeSinceStartup;
                connectionListener(m_bJoystickConnected = true);
                // Runs the same "joy info" command that the handler added in Awake accepts.
                CommandLine.Execute("joy info");
            }
            else if (m_bJoystickConnected && (m_JoystickNames.Length == 0 || string.IsNullOrEmpty(m_JoystickNames[0])))
            {
                connectionListener(m_bJoystickConnected = false);
            }

            // Waits at least one second of real time, unaffected by Time.timeScale, yielding every
            // frame.
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < 1.0f) yield return null;
        }
    }

    /// <summary>
    /// 조이스틱 버튼을 검사하는 함수.
    /// m_bJoystickButtonDown[조이스틱 버튼] 값에 결과가 저장된다.
    /// 
    /// &#64;param 조이스틱 버튼
    /// 
    /// @return true : 버튼 작동, false : 버튼 비작동
    /// </summary>
    private bool _ButtonPress( int iButton )
    {
        bool bResult = false;

        // Values below COUNT are physical buttons. Update never passes COUNT itself, because its
        // axis loop starts at AXIS_X_MINUS.
        if (iButton < (int)Button.COUNT)
        {
            string buttonName = "joystick button " + iButton;
            int joyIdx = iButton;

            // 일반 버튼
            if (Input.GetKeyDown(buttonName))
            {
                if (debug) Debug.Log("Key down name " + buttonName);
                // GetKeyDown is true only on the frame of the press, so a button flag lasts one
                // frame. Axis flags below stay set while held.
                m_bJoystickButtonDown[joyIdx] = true;
                bResult = true;
            }
        }
        else
        {
            string axisName = _GetAxisName((Button)iButton);
            float axisValue = Input.GetAxis(axisName);
            // ((21 - 21) % 2 * 2 - 1) = ( 0 * 2 - 1 ) = -1
            // ((22 - 21) % 2 * 2 - 1) = ( 1 * 2 - 1 ) = 1
            int k = ((int)( iButton-21 ) % 2 * 2 - 1);
            // Example: AXIS_X_MINUS (21) with the axis at -0.95 gives k = -1, and -1 × -0.95 =
            // 0.95 > 0.9, so it counts as pressed.
            m_bJoystickButtonDown[iButton] = bResult = k * axisValue > ITH;
        }

        // Update visits buttons and then axes in ascending order, so the highest-numbered press in
        // a frame wins. A held axis rewrites this value every frame.
        if (bResult) m_iLastPressedKey = iButton;
        return bResult;
    }

	private void _CleanAllButtons()
    {
		// Only button slots are cleared, because _ButtonPress assigns every axis slot on each pass
		// anyway.
		for( int i = 0 ; i < (int)Button.COUNT; ++i )
        {
			m_bJoystickButtonDown[i] = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
		
		_CleanAllButtons();

        m_bKeyPress = m_bAxisPress = false;
        for (int i = 0; i < (int)Button.COUNT; ++i)
        {
            if (_ButtonPress(i)) m_bKeyPress = true;
        }

        // Starting after COUNT means slot 20 is never polled or set.
        for (int i = (int)Button.AXIS_X_MINUS; i < (int)Button.TOTAL; ++i)
        {
            if (_ButtonPress(i)) m_bAxisPress = true;
        }

        if (debug && m_bAxisPress)
        {
            string keyname = string.Empty;
            var hitAxes = new List<string>();
            for (int i = (int)Button.AXIS_X_MINUS; i < (int)Button.TOTAL; ++i)
            {
                // Lists each axis direction that passed the threshold this frame, together with
                // its raw value.
                if (m_bJoystickButtonDown[i])
                    hitAxes.Add(string.Format("{0}: {1}", keyname = _GetAxisName((Button)i), Input.GetAxis(keyname)));
            }
            Debug.Log(string.Join(", ", hitAxes.ToArray()));
        }
    }

    public bool IsJoystickConnect()
    {
        return m_bJoystickConnected;
    }

    public bool IsKeyPress()
    {
        // True if any button went down this frame or any axis direction is held past ITH.
        return m_bKeyPress || m_bAxisPress;
    }

    public Button GetLastPressedKey()
    {
        return (Button)m_iLastPressedKey;
    }

    public void SetKey(EKeyMap key, Button button)
    {
        // The override lasts until a joystick name change lets _ButtonMapping overwrite the nine
        // keys it sets.
        ButtonMap[key] = button;
    }

    public Button GetKey(EKeyMap key)
    {
        if (ButtonMap.ContainsKey(key))
            return ButtonMap[key];
        return Button.NONE;
    }

    public static bool CheckKeyMapPress(EKeyMap key)
    {
        return CDaemon<CGamePadController>.Instance._CheckKeyMapPress(key, false);
    }

    public static bool CheckKeyMapPress(EKeyMap key, bool ignoreLock)
    {
        return CDaemon<CGamePadController>.Instance._CheckKeyMapPress(key, ignoreLock);
    }

    private bool _CheckKeyMapPress(EKeyMap key, bool ignoreLock)
    {
        if (!m_bInitialize)
            Init();
        // A missing mapping returns false. The lock also returns false unless the caller passes
        // ignoreLock.
        if (!ButtonMap.ContainsKey(key) || (!ignoreLock && lockControl)) return false;
        Button button = ButtonMap[key];
        // Reads the flags from the most recent Update, so a script whose Update runs earlier in
        // the same frame sees the previous frame's state.
        return m_bJoystickButtonDown[(int)button];
    }

    public bool AtkPress()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_ATK);
    }

    public bool SkillPress()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_SKILL);
    }

    public bool KnightPress()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_KNIGHT);
    }

    public bool ChangePress()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_CHANGE);
    }

    public bool DodgePress()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_DODGE);
    }

    public bool DrinkRedPotion()
    {
        // No layout maps the primary key, so unless SetKey binds it, only the ALT binding can
        // trigger this.
        return CheckKeyMapPress(EKeyMap.EBUTTON_DRINK_REDPOTION) || CheckKeyMapPress(CGamePadController.EKeyMap.EBUTTON_DRINK_REDPOTION_ALT);
    }

    public bool DrinkKnightPotion()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_DRINK_KNIGHTPOTION);
    }

    public bool DrinkSkillPotion()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_DRINK_SKILLPOTION);
    }

    public bool StartPress()
    {
        return CheckKeyMapPress(EKeyMap.EBUTTON_START);
    }

    public bool TestPress()
    {
        // EBUTTON_TEST has no layout mapping, so this stays false until SetKey binds it.
        return CheckKeyMapPress(EKeyMap.EBUTTON_TEST);
    }
    #region 특별 보조 함수들

    public string GetButtonName(Button button)
    {
        string result = string.Empty;

        var join = (int) button;
        if (join < (int)Button.COUNT)
        {
            result = "Joystick button " + join;
        }
        else
        {
            result = _GetAxisName(button);
            if (result != string.Empty)
            {
                // Even offsets from 21 are the minus halves. For example, AXIS_5_MINUS (29) gives
                // (29-21) % 2 = 0, which yields "5th axis -".
                bool bMinus = ((int)button - 21) % 2 == 0;
                result += bMinus ? " -" : " +";
            }

            // COUNT, TOTAL and NONE all fall out of range in _GetAxisName, so their label is
            // empty.
            if (button == Button.NONE)
                result = string.Empty;
        }
        return result;
    }

    static string _GetAxisName(Button button)
    {
        // Values outside 21–40 return an empty string.
        if ((int)button < (int)Button.AXIS_X_MINUS || (int)button >= (int)Button.TOTAL) return string.Empty;

        // Each minus/plus pair shares one index: 27 and 28 give (6 or 7)/2 + 1 = 4, which yields
        // "4th axis". Indices 1 to 3 get the special names set below.
        var axisIndex = ((int)button - 21) / 2 + 1;
        string axisName = string.Format("{0}th axis", axisIndex);

        if (button == Button.AXIS_X_MINUS || button == Button.AXIS_X_PLUS)
            axisName = "X axis";
        else if (button == Button.AXIS_Y_MINUS || button == Button.AXIS_Y_PLUS)
            axisName = "Y axis";
        else if (button == Button.AXIS_3_MINUS || button == Button.AXIS_3_PLUS)
            axisName = "3rd axis";

        return axisName;
    }

    public static float Magnitude(Button button)
    {
        if( (int)button >= (int)Button.JOY0
            && (int)button <= (int)Button.JOY19
            )
        {
            // Uses GetKey, so the value is 1 for every frame the button is held, not just the
            // press frame.
            return Input.GetKey(string.Format("joystick button {0}", (int)button)) ? 1 : 0;
        }
        else if( (int)button >= (int)Button.AXIS_X_MINUS
            && (int)button <= (int)Button.AXIS_10_PLUS
            )
        {
            var axisValue = Input.GetAxis(_GetAxisName(button));
            int k = ((int)(button - 21) % 2 * 2 - 1);
            // Returns the axis's absolute value only when it leans in this entry's direction.
            // Otherwise it returns 0, with no ITH threshold.
            return k * axisValue > 0 ? Mathf.Abs(axisValue) : 0;
        }
        else return 0;
    }

    #endregion

    public enum Button
    {
        JOY0,
        JOY1,
        JOY2,
        JOY3,
        JOY4,
        JOY5,
        JOY6,
        JOY7,
        JOY8,
        JOY9,
        JOY10,
        JOY11,
        JOY12,
        JOY13,
        JOY14,
        JOY15,
        JOY16,
        JOY17,
        JOY18,
        JOY19,
        COUNT,

        AXIS_X_MINUS,
        AXIS_X_PLUS,
        AXIS_Y_MINUS,
        AXIS_Y_PLUS,
        AXIS_3_MINUS,
        AXIS_3_PLUS,
        AXIS_4_MINUS,
        AXIS_4_PLUS,
        AXIS_5_MINUS,
        AXIS_5_PLUS,
        AXIS_6_MINUS,
        AXIS_6_PLUS,
        AXIS_7_MINUS,
        AXIS_7_PLUS,
        AXIS_8_MINUS,
        AXIS_8_PLUS,
        AXIS_9_MINUS,
        AXIS_9_PLUS,
        AXIS_10_MINUS,
        AXIS_10_PLUS,

        TOTAL,
        /// <summary>
        /// NONE sits one past TOTAL, so it lies outside m_bJoystickButtonDown and has no axis name.
        /// </summary>
        NONE = TOTAL + 1,
    }
}
