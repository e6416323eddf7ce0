/*
 * Shows one full-screen modal prompt at a time with Unity's immediate-mode GUI. The prompt's HTML
 * comes either from a prompt table loaded from a Resources XML file or from a string the caller
 * passes in. All state is static and shared. Each Popup call arms a state machine that Update
 * moves through Delay, FadeIn, Display and FadeOut on real time. OnGUI draws the mask, the
 * background and the HTML, and turns clicks, keys or an expired lifetime into the fade-out, after
 * which the stored callback runs. In score mode six result values count up one after another into
 * placeholders in the text.
 */
using UnityEngine;
using System;
using System.Xml;
using System.Collections;

/// <summary>
/// One component on a PromptObj object serves every caller, so a new Popup replaces any prompt that
/// is pending or shown, along with its callback.
/// </summary>
public class CUIPrompt : MonoBehaviour
{
    /// <summary>
    /// Inspector settings for _OnTestGUI. While no prompt is shown, test buttons pop up m_sTestHTML
    /// if it is non-empty, otherwise table prompt m_iTestPromptID.
    /// </summary>
    public bool m_bTestMode = false;
    public int m_iTestPromptID = 0;
    public string m_sTestHTML = string.Empty;
    public Rect lifeRect = new Rect();
    /// <summary>
    /// Only Display accepts dismissal; Hide and Delay draw nothing.
    /// </summary>
    private enum State { Hide, Delay, FadeIn, Display, FadeOut, }
    private enum SlideMode { None, TopBottom, BottomTop, LeftRight, RightLeft, FrontBack, BackFront, }

    // prompt ids of the store (5001 and 5002 are the bought diamond and silver prompts)
    public enum AD_TYPE
    {
        AD_STORE_FRONT = 5000,
        /// <summary>
        /// The members after this one count up by one, so AD_OBTAIN_UPDATEVERSION is 5004 and
        /// AD_OBTAIN_SERIALCODE_HONOR is 5010.
        /// </summary>
        AD_OBTAIN_RATEMYGAME = 5003,
        AD_OBTAIN_UPDATEVERSION,
        AD_OBTAIN_FOLLOWME,
        AD_OBTAIN_BACKUP,
        AD_OBTAIN_LEVELGIFT,
        AD_OBTAIN_SERIALCODE_SILVER,
        AD_OBTAIN_SERIALCODE_DIAMOND,
        AD_OBTAIN_SERIALCODE_HONOR,
    }
    // placeholders in the prompt text
    public static class OBTAIN_KEY
    {
        public const string DIAMOND = "%DIAMOND";
        public const string SILVER = "%SILVER";
        public const string HONOR = "%HONOR";
    }

    /// <summary>
    /// Unity draws lower GUI.depth values on top, so a value this close to int.MinValue keeps the
    /// prompt above almost every other OnGUI layer.
    /// </summary>
    static private int     m_iGUIDepth            = int.MinValue + 9;

    static private Vector2 m_vSlideOffeset = new Vector2(0, 0);
    static private float   m_fSlideScale = 1.0f;
    /// <summary>
    /// Score rolling state: the index (0 to 5, or -1 when idle) selects which of the six list
    /// entries is counting, and the num field is the value currently shown for that entry.
    /// </summary>
    static private int     m_iScoreRollingIndex   = -1;
    static private int     m_iScoreRollingNum     = -1;
    static private float   m_fTimerScoreRolling   = 0.0f;
    static private float   m_fTimerScoreRollingMax = 0.01f;
    /// <summary>
    /// Final values in the order silver, honor, exp, perfect, kill count, max combo; rolling runs
    /// only when the list holds at least six entries.
    /// </summary>
    static ArrayList m_listScoreRollingResult;

    static private Vector2 m_vBackgroundPos = new Vector2(0, 0);
    static private Vector2 m_vBackgroundSize = new Vector2(0, 0);
    /// <summary>
    /// Placeholder only; Start recomputes it from the screen size and the CUICommon scale and
    /// offsets.
    /// </summary>
    static private Rect    m_rMaskRect      = new Rect(0, 0, Screen.width, Screen.height);
    static private Rect    m_rLayoutRect    = new Rect(0, 0, 1024, 768);
    /// <summary>
    /// The H values are for plain prompts and the V values for score mode; _ScoreMode selects V and
    /// Uninitalize restores H.
    /// </summary>
    static private Vector2 m_vLayoutAreaPaddingH = new Vector2(123f, 160f);
    static private Vector2 m_vLayoutAreaPaddingV = new Vector2(300f, 100f);
    static private Vector2 m_vLayoutAreaPadding = m_vLayoutAreaPaddingH;
    static private Vector2 m_vLayoutAreaOffsetH = new Vector2(0f, 0f);
    static private Vector2 m_vLayoutAreaOffsetV = new Vector2(0f, 40f);
    static private Vector2 m_vLayoutAreaOffset  = m_vLayoutAreaOffsetH;
    static private Rect    m_rBottomTextRect= new Rect(0, 0, 1024, 50);

    static private Texture m_tBackground    = null;
    static private Texture m_tMask          = null;
    static private XmlDocument m_xmlDoc     = null;
    static private XmlNode     m_xmlBottomNode = null;
    static private string      m_sBackgroundH = "Common/k14_p2";
    static private string      m_sBackgroundV = "Common/k14_p3";
    static private string      m_sBackground  = m_sBackgroundH;
    /// <summary>
    /// m_sHTML_backup keeps the untouched template, and each rolling tick rebuilds m_sHTML from it,
    /// so placeholders can be replaced again with new numbers.
    /// </summary>
    static string m_sHTML;
    static string m_sHTML_backup;

    static private float  m_fDefaultDelayTerm = 0.0f;
    /// <summary>
    /// The delay set through fDelayTime is not reset after a popup, so it applies to every later
    /// popup until it is changed.
    /// </summary>
    static private float  m_fDelayTerm        = m_fDefaultDelayTerm;
    static private float  m_fActiveTime       = 0.0f;
    static private float  m_fExpiredActiveTerm   = 2f;      //prompt fade-in 時間退出，才可以讀取按鍵離開
    static private float  m_fExpiredActiveTime = 0.0f;
    /// <summary>
    /// Zero means no countdown; a positive value counts down during Display and shows the seconds
    /// left, and a negative value forces dismissal.
    /// </summary>
    static private float  m_fLifeTime         = 0.0f;
    static private float  m_fFadeTerm         = 1.0f;
    /// <summary>
    /// Starting equal to the term means no fade is running before the first popup.
    /// </summary>
    static private float  m_fFadeTimer        = m_fFadeTerm;
    static private float  m_fLastRealTime     = 0.0f;
    static private Color  m_FadeColor           = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    static private float  m_fButtonFadeTerm   = 1.0f;
    static private float  m_fButtonFadeTimer  = 0.0f;
    static private bool   m_bButtonFade       = true;
    static private Color  m_ButtonFadeColor         = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    static private Action m_fnOnInactivated   = null;
    static private State  m_state             = State.Hide;
    static private SlideMode m_slideMode      = SlideMode.None;

    static private CUIPrompt m_Instance = null;
    static private GameObject m_ObjAttached = null;


    static public bool IsActive { get { return (m_state != State.Hide); } }
    static public float fDelayTime { set { m_fDelayTerm = value; } }
    static public CUIPrompt Instance
    {
        get
        {
            // AddComponent runs Awake, which also stores the instance and loads the table and
            // mask.
            if (m_Instance == null)
            {
                if (m_ObjAttached == null)
                {
                    m_ObjAttached = new GameObject("PromptObj");
                }
                m_Instance = m_ObjAttached.AddComponent<CUIPrompt>();
            }
            return m_Instance;
        }
    }

    static public CUIPrompt Create()
    {
        return Instance;
    }
    void Awake()
    {
        m_Instance              = this;
        m_ObjAttached = gameObject;

        if (m_xmlDoc == null)
        {
            m_xmlDoc = new XmlDocument();
            // The table is static and loaded once; later instances reuse it.
            m_xmlDoc.LoadXml((Resources.Load("table/Resources/prompt") as TextAsset).text);
            m_xmlBottomNode = m_xmlDoc.SelectSingleNode("root/bottom");
        }

        if (m_tMask == null)
        {
            m_tMask = Resources.Load("Common/alpha_50", typeof(Texture)) as Texture;
        }

        Initalize();

        // Lets the console command "prompt ID" show a table prompt while ignoring the once-only
        // flag. The handler returns true only for the prompt command word.
        CommandLine.commandHandler += delegate(string[] cmd)
        {
            if (cmd[0].ToLower() == "prompt")
            {
                if (cmd.Length == 2)
                {
                    try
                    {
                        // Convert.ToInt32 throws on a non-numeric ID; the catch logs the message
                        // instead.
                        Debug.Log(String.Format(Popup(Convert.ToInt32(cmd[1]), false) ? "Popup prompt {0}" : "prompt {0} not found", cmd[1]));
                    }
                    catch (Exception e)
                    {
                        Debug.Log(e.Message);
                    }
                }
                else
                {
                    Debug.Log("Usage: " + "prompt PROMPT_ID");
                }
            }
            else
            {
                return false;
            }
            return true;
        };
    }

    /// <summary>
    /// Does work only while m_tBackground is null, so _ScoreMode clears it to force the vertical
    /// background to load on the next activation.
    /// </summary>
    private void Initalize()
    {
        if (m_tBackground == null)
        {
            if ((m_tBackground = Resources.Load(m_sBackground) as Texture))
            {
                int iWidth = Texture2DExt.WidthOrg(m_sBackground);
                int iHeight = Texture2DExt.HeightOrg(m_sBackground);

                m_vBackgroundSize.x = iWidth;
                m_vBackgroundSize.y = iHeight;

                // Centers the background on the 1024x768 layout using integer division. For
                // example, an 800x600 texture sits at (112, 84).
                m_vBackgroundPos.x = (1024 - iWidth) / 2;
                m_vBackgroundPos.y = (768 - iHeight) / 2;

                // With the H padding (123, 160) and no offset, that 800x600 texture gives a text
                // area at (235, 244) of size 554x280, and the bottom text rect at y 474.
                m_rLayoutRect.x = m_vBackgroundPos.x + m_vLayoutAreaPadding.x + m_vLayoutAreaOffset.x;
                m_rLayoutRect.y = m_vBackgroundPos.y + m_vLayoutAreaPadding.y + m_vLayoutAreaOffset.y;
                m_rLayoutRect.width = iWidth - 2f * m_vLayoutAreaPadding.x;
                m_rLayoutRect.height = iHeight - 2f * m_vLayoutAreaPadding.y;

                m_rBottomTextRect.y = m_rLayoutRect.y + m_rLayoutRect.height - m_rBottomTextRect.height;
                // Score mode raises the bottom text by 60 to leave room under the result rows.
                if (m_iScoreRollingIndex != -1)
                {
                    m_rBottomTextRect.y -= 60f;
                }

                m_fLastRealTime = Time.realtimeSinceStartup;
            }
        }
    }
    /// <summary>
    /// Returns the layout to the horizontal, non-score setup; the next Initalize reloads the
    /// background.
    /// </summary>
    private void Uninitalize()
    {
        m_tBackground = null;

        m_sBackground = m_sBackgroundH;
        m_vLayoutAreaOffset = m_vLayoutAreaOffsetH;
        m_vLayoutAreaPadding = m_vLayoutAreaPaddingH;

        m_iScoreRollingIndex = -1;
        m_iScoreRollingNum = -1;
    }
    private void Start()
    {
        m_fLastRealTime = Time.realtimeSinceStartup;
        // The mask rect is in GUI-matrix space. Dividing the screen size by the scale and widening
        // by the offsets lets it cover the whole screen around the scaled layout.
        m_rMaskRect = new Rect(-CUICommon.OffsetX * 2f,
                               -CUICommon.OffsetY,
                               Screen.width  / CUICommon.ScaleX + Math.Abs(CUICommon.OffsetX) * 2f,
                               Screen.height / CUICommon.ScaleY + Math.Abs(CUICommon.OffsetY) * 2f);
    }

    /// <summary>
    /// All timers use realtimeSinceStartup or unscaledDeltaTime, so prompts keep animating while
    /// Time.timeScale is zero.
    /// </summary>
    private void Update()
    {
        switch (m_state)
        {
            case State.Hide:
                break;
            case State.Delay:
                // The FadeIn timer is reset here, and the gamepad stays locked until the prompt is
                // dismissed in OnGUI.
                if (Time.realtimeSinceStartup > m_fActiveTime)
                {
                    m_state = State.FadeIn;
                    m_fFadeTimer = 0.0f;
                    Initalize();

                    CGamePadController.lockControl = true;
                }
                break;
            case State.FadeIn:
                // State changes test the timer before it advances below, so each change happens
                // one frame after the timer reaches its term.
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    m_state = State.Display;
                }
                break;
            case State.Display:
                break;
            case State.FadeOut:
                if (m_fFadeTimer >= m_fFadeTerm)
                {
                    // Uninitalize runs before the callback, so a Popup made inside the callback
                    // keeps its own score setup.
                    m_state = State.Hide;
                    Uninitalize();
                    if (m_fnOnInactivated != null) { m_fnOnInactivated(); }
                }
                break;
        }

        // One rolling step at most per frame, since the timer is cleared after each step and the
        // 0.01 s threshold is usually shorter than a frame.
        m_fTimerScoreRolling += Time.realtimeSinceStartup - m_fLastRealTime;
        if (m_fTimerScoreRolling > m_fTimerScoreRollingMax)
        {
            _updateScoreRolling();
            m_fTimerScoreRolling = 0.0f;
        }

        // The bottom text alpha ping-pongs forever: every term the timer wraps to zero and the
        // direction flips.
        if (m_fButtonFadeTimer < m_fButtonFadeTerm)
        {
            m_fButtonFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fButtonFadeTimer >= m_fButtonFadeTerm)
            {
                m_fButtonFadeTimer = 0.0f;
                m_bButtonFade = !m_bButtonFade;
            }
            m_ButtonFadeColor.a = _ButtonFadeFactor();
        }
        // The timer is clamped to the term, so _FadeFactor reaches exactly 0 or 1 at the end of a
        // fade.
        if (m_fFadeTimer < m_fFadeTerm)
        {
            m_fFadeTimer += Time.realtimeSinceStartup - m_fLastRealTime;
            if (m_fFadeTimer >= m_fFadeTerm)
            {
                m_fFadeTimer = m_fFadeTerm;
            }
            m_FadeColor.a = _FadeFactor();

            // Sliding is only updated while a fade runs.
            _updateSliding();
        }

        if (m_fLifeTime > 0.0f && m_state == State.Display) { m_fLifeTime -= Time.unscaledDeltaTime; if (m_fLifeTime == 0.0f) { m_fLifeTime -= Time.unscaledDeltaTime; } }  // 生命週期在Display時結算，下一個frame再把生命週期設成0..

        m_fLastRealTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Rebuilds the prompt text with entries before the current index at their final values, the
    /// current entry at the rolling number, and later entries blank.
    /// </summary>
    private void _updateScoreRolling()
    {
        if (m_iScoreRollingIndex < 0) { return; }
        if (m_listScoreRollingResult.Count < 6) { return; }

        // Each entry not yet reached becomes -1, and any negative value renders as an empty
        // string, so the -20 delay also shows as blank.
        int silver = m_iScoreRollingIndex > 0 ? (int)m_listScoreRollingResult[0] : -1;
        int honor = m_iScoreRollingIndex > 1 ? (int)m_listScoreRollingResult[1] : -1;
        int exp = m_iScoreRollingIndex > 2 ? (int)m_listScoreRollingResult[2] : -1;
        int perfect = m_iScoreRollingIndex > 3 ? (int)m_listScoreRollingResult[3] : -1;
        int kcount = m_iScoreRollingIndex > 4 ? (int)m_listScoreRollingResult[4] : -1;
        int combo = m_iScoreRollingIndex > 5 ? (int)m_listScoreRollingResult[5] : -1;

        switch (m_iScoreRollingIndex)
        {
            case 0: silver = m_iScoreRollingNum; break;
            case 1: honor = m_iScoreRollingNum; break;
            case 2: exp = m_iScoreRollingNum; break;
            case 3: perfect = m_iScoreRollingNum; break;
            case 4: kcount = m_iScoreRollingNum; break;
            case 5: combo = m_iScoreRollingNum; break;
        }

        string s_silver = silver >= 0 ? silver.ToString() : string.Empty;
        string s_honor = honor >= 0 ? honor.ToString() : string.Empty;
        string s_exp = exp >= 0 ? exp.ToString() : string.Empty;
        string s_perfect = perfect >= 0 ? perfect.ToString() : string.Empty;
        string s_kcount = kcount >= 0 ? kcount.ToString() : string.Empty;
        string s_combo = combo >= 0 ? combo.ToString() : string.Empty;
        string s_silverb = string.Empty;
        string s_honorb = string.Empty;
        string s_expb = string.Empty;
        // Bonus multipliers show only when above 1, using the format "(x1.5)" for 1.5 or "(x2)"
        // for 2.
        if (CommonData.UseServerBonusAction)
        {
            var checker = ServerActionChecker.Instance;
            const string format = "(x{0:0.#})";
            // Selected_Level minus 10000 picks the bonus set from 0 to 4; anything at or below
            // 10000 maps to 0, and values above 10004 show no bonus.
            switch (Math.Max(0, MPlayerPrefab.GetInt("Selected_Level", 0) - 10000))
            {
                case 0:
                    s_silverb = checker.Camelot_Silver_Bonus > 1 ? string.Format(format, checker.Camelot_Silver_Bonus) : string.Empty;
                    s_honorb  = checker.Camelot_Fp_Bonus     > 1 ? string.Format(format, checker.Camelot_Fp_Bonus)     : string.Empty;
                    s_expb    = checker.Camelot_Exp_Bonus    > 1 ? string.Format(format, checker.Camelot_Exp_Bonus)    : string.Empty;
                    break;
                case 1:
                    s_silverb = checker.Arena_Silver_Bonus > 1 ? string.Format(format, checker.Arena_Silver_Bonus) : string.Empty;
                    s_honorb  = checker.Arena_Fp_Bonus     > 1 ? string.Format(format, checker.Arena_Fp_Bonus)     : string.Empty;
                    s_expb    = checker.Arena_Exp_Bonus    > 1 ? string.Format(format, checker.Arena_Exp_Bonus)    : string.Empty;
                    break;
                case 2:
                    s_silverb = checker.Arena02_Silver_Bonus > 1 ? string.Format(format, checker.Arena02_Silver_Bonus) : string.Empty;
                    s_honorb  = checker.Arena02_Fp_Bonus     > 1 ? string.Format(format, checker.Arena02_Fp_Bonus)     : string.Empty;
                    s_expb    = checker.Arena02_Exp_Bonus    > 1 ? string.Format(format, checker.Arena02_Exp_Bonus)    : string.Empty;
                    break;
                case 3:
                    s_silverb = checker.Pvp_Silver_Bonus > 1 ? string.Format(format, checker.Pvp_Silver_Bonus) : string.Empty;
                    s_honorb  = checker.Pvp_Fp_Bonus     > 1 ? string.Format(format, checker.Pvp_Fp_Bonus)     : string.Empty;
                    s_expb    = checker.Pvp_Exp_Bonus    > 1 ? string.Format(format, checker.Pvp_Exp_Bonus)    : string.Empty;
                    break;
                case 4:
                    s_silverb = checker.Arena04_Silver_Bonus > 1 ? string.Format(format, checker.Arena04_Silver_Bonus) : string.Empty;
                    s_honorb  = checker.Arena04_Fp_Bonus     > 1 ? string.Format(format, checker.Arena04_Fp_Bonus)     : string.Empty;
                    s_expb    = checker.Arena04_Exp_Bonus    > 1 ? string.Format(format, checker.Arena04_Exp_Bonus)    : string.Empty;
                    break;
            }
        }

        m_sHTML = m_sHTML_backup;
        // Each _BONUS key is replaced before its shorter prefix key; the other order would consume
        // "%SILVER" inside "%SILVER_BONUS".
        m_sHTML = m_sHTML.Replace("%SILVER_BONUS", s_silverb).Replace("%SILVER", s_silver);
        m_sHTML = m_sHTML.Replace("%HONOR_BONUS",  s_honorb ).Replace("%HONOR",  s_honor );
        m_sHTML = m_sHTML.Replace("%EXP_BONUS",    s_expb   ).Replace("%EXP",    s_exp   );
        m_sHTML = m_sHTML.Replace("%PERFETCT", s_perfect);
        m_sHTML = m_sHTML.Replace("%KILL_COUNT", s_kcount);
        m_sHTML = m_sHTML.Replace("%MAX_COMBO", s_combo);

        // The text above is built with the current number before the finish test, so the final
        // value is displayed on the step that completes the entry.
        int iFinal = (int)m_listScoreRollingResult[m_iScoreRollingIndex];
        if (m_iScoreRollingNum >= iFinal)
        {
            m_iScoreRollingNum = iFinal;
            // The next entry starts at -20 and stays blank while it climbs back to zero, which
            // acts as a pause. With a final value of 250 it steps by 2, so it takes 10 ticks to
            // reach 0 and 125 more to reach 250.
            m_iScoreRollingNum = -20;//delay
            ++m_iScoreRollingIndex;
            m_iScoreRollingIndex = m_iScoreRollingIndex >= 6 ? -1 : m_iScoreRollingIndex;

            if (iFinal != 0)
            {
                PlaySound.PlayGlobalSound("ui_shop_money");
            }
        }
        else
        {
            // Counting waits during fades, but a finished entry can still advance the index.
            if (m_state == State.FadeIn || m_state == State.FadeOut) { return; }
            // For finals above 100 the step is 1% truncated, so a final from 101 to 199 still
            // steps by 1.
            if (iFinal > 100)
            {
                m_iScoreRollingNum += (int)(iFinal * 0.01f);
            }
            else
            {
                ++m_iScoreRollingNum;
            }
        }
    }

    /// <summary>
    /// Drives the entrance slide from the fade alpha and sets the offset and scale that OnGUI uses.
    /// </summary>
    private void _updateSliding()
    {
        m_fSlideScale = 1f;
    
        // The slide factor goes from 1 at alpha 0 to 0 at alpha 0.5, so the slide finishes in the
        // first half of the fade-in.
        float fSlideFactor = 1f - m_FadeColor.a * 2f;
        fSlideFactor = fSlideFactor < 0f ? 0f : fSlideFactor;

        int iWidth = Texture2DExt.WidthOrg(m_sBackground);
        int iHeight = Texture2DExt.HeightOrg(m_sBackground);

        switch (m_slideMode)
        {
            // The vertical offset moves from the background y minus the full height up to the
            // background y as the factor falls.
            case SlideMode.TopBottom:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = m_vBackgroundPos.y - iHeight * fSlideFactor;
                break;
            case SlideMode.BottomTop:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = m_vBackgroundPos.y + iHeight * fSlideFactor;
                break;
            case SlideMode.LeftRight:
                m_vSlideOffeset.x = m_vBackgroundPos.x - iWidth * fSlideFactor;
                m_vSlideOffeset.y = 0f; 
                break;
            case SlideMode.RightLeft:
                m_vSlideOffeset.x = m_vBackgroundPos.x + iWidth * fSlideFactor;
                m_vSlideOffeset.y = 0f;
                break;
            case SlideMode.FrontBack:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = 0f;
                // Starts 500 times larger at factor 1, and scale stays at least 1.
                m_fSlideScale = fSlideFactor * 500f;
                m_fSlideScale = m_fSlideScale < 1f ? 1f : m_fSlideScale;
                break;
            case SlideMode.BackFront:
                m_vSlideOffeset.x = 0f;
                m_vSlideOffeset.y = 0f;
                // Scale is capped at 1; at factor 0.5, for example, it is 0.15.
                m_fSlideScale = (1f - fSlideFactor) * 0.3f;
                m_fSlideScale = m_fSlideScale > 1f ? 1f : m_fSlideScale;
                break;
            case SlideMode.None:
                break;
        }

        // The mode clears once the factor hits zero, so the slide and its sound happen once per
        // _ScoreMode and not again during fade-out.
        if (m_slideMode != SlideMode.None && fSlideFactor <= 0f)
        {
            m_slideMode = SlideMode.None;
            PlaySound.PlayGlobalSound("impact_hammer_02");
        }
    }

    private void OnGUI()
    {
        if (m_bTestMode)
        {
            _OnTestGUI();
        }

        // Hide and Delay draw nothing, and they also take no input.
        if ((m_state == State.Hide || m_state == State.Delay)) { return; }

        GUI.depth = m_iGUIDepth;
        GUI.matrix = CUICommon.GUIMatrix;
        // The fade alpha applies to the mask, background and main HTML; the bottom text uses the
        // blinking button color instead.
        GUI.color = m_FadeColor;

        GUI.DrawTexture(m_rMaskRect, m_tMask);

        CUICommon.DrawTexture(m_tBackground, m_vBackgroundPos + m_vSlideOffeset, m_vBackgroundSize, m_fSlideScale, true);

        CUIHtml.DrawHTML(m_sHTML, m_rLayoutRect, m_vSlideOffeset);

        GUI.color = m_ButtonFadeColor;
        CUIHtml.DrawHTML(m_xmlBottomNode, m_rBottomTextRect, m_vSlideOffeset);
        
        // Shows whole seconds left; truncation shows 0 during the last second.
        if (m_fLifeTime > 0.0f && m_state == State.Display)
        {
            GUIStyle style = new GUIStyle();
            style.fontSize = 24;
            style.normal.textColor = Color.white;
            GUI.Label(new Rect(503, 570, 50, 50), ((int)m_fLifeTime).ToString(), style);
        }

        // A full-screen invisible button catches clicks. Together with any key, a gamepad press,
        // or a lifetime that has run below zero, it requests dismissal.
        if (GUI.Button(new Rect(0, 0, 1024, 768), string.Empty, GUIStyle.none) || Input.anyKeyDown || (CommonData.UseJoystick && CGamePadController.Instance.IsKeyPress()) || m_fLifeTime < 0.0f)
        {
            // Input is ignored until 2 s after activation, which covers the 1 s fade-in plus a
            // margin.
            if (Time.realtimeSinceStartup > m_fExpiredActiveTime && m_state == State.Display)
            {
                CGamePadController.lockControl = false;

                // While a score is still counting, a press only jumps the current entry to its
                // final value, and the next tick moves on. Only a press when no entry is rolling
                // starts the fade-out.
                if (m_iScoreRollingIndex != -1 && m_listScoreRollingResult.Count >= 6)
                {
                    m_iScoreRollingNum = (int)m_listScoreRollingResult[m_iScoreRollingIndex];
                }
                else
                {
                    m_state = State.FadeOut;
                    m_fFadeTimer = 0.0f;
                    m_fLifeTime = 0.0f;

                    PlaySound.PlayGlobalSound("ui_retune_01");
                }

            }
        }
    }

    /// <summary>
    /// Shown only while hidden. The Popup button forces zero delay, and Popup Score uses the
    /// default delay and switches to score mode with an empty list.
    /// </summary>
    private void _OnTestGUI()
    {
        if (m_state != State.Hide) { return; }

        bool bPopup = GUI.Button(new Rect(100, 100, 200, 50), "Popup");
        bool bPopupScore = GUI.Button(new Rect(100, 200, 200, 50), "Popup Score");
        if (bPopup || bPopupScore)
        {
            fDelayTime = bPopup ? 0.0f : m_fDefaultDelayTerm;
            if (m_sTestHTML != string.Empty)
            {
                Popup(m_sTestHTML);
            }
            else
            {
                if (bPopupScore) { _ScoreMode(); }
                // Reloads the prompt table so edits to the XML show up without a restart.
                m_xmlDoc.LoadXml((Resources.Load("table/Resources/prompt") as TextAsset).text);
                m_xmlBottomNode = m_xmlDoc.SelectSingleNode("root/bottom");
                Popup(m_iTestPromptID, false);
            }
        }

        // Toggles between ENG and TW; any other current language switches to ENG.
        string sLang = MutiLanguage.GetCurLanguage() == "ENG" ? "TW" : "ENG";
        if (GUI.Button(new Rect(100, 300, 200, 50), "Switch language to " + sLang))
        {
            MutiLanguage.SetCurLanguage(sLang);
        }
    }

    /// <summary>
    /// Alpha runs from 0 to 1 during FadeIn and from 1 to 0 during FadeOut; in every other state it
    /// is fully opaque.
    /// </summary>
    private float _FadeFactor()
    {
        if ((m_state != State.FadeIn && m_state != State.FadeOut) || m_fFadeTerm == 0f)
        {
            return 1f;
        }

        float fFadeFactor = m_fFadeTimer / m_fFadeTerm;
        return m_state == State.FadeIn ? fFadeFactor : 1f - fFadeFactor;
    }
    /// <summary>
    /// Returns alpha falling from 1 to 0 when m_bButtonFade is set and rising otherwise, giving the
    /// blink.
    /// </summary>
    private float _ButtonFadeFactor()
    {
        if (m_fFadeTerm == 0f)
        {
            return 1f;
        }

        float fButtonFadeFactor = m_fButtonFadeTimer / m_fButtonFadeTerm;
        return m_bButtonFade ? 1f - fButtonFadeFactor : fButtonFadeFactor;
    }

    /// <summary>
    /// With bCheck, a prompt whose flag is already stored is skipped, and showing it stores the
    /// flag, so it appears once per saved profile. Returns false when the ID is missing from the
    /// table.
    /// </summary>
    private bool _Popup(int iPromptID, Action fnCallback, bool bCheck)
    {
        if (!bCheck || !_HasKey(iPromptID))
        {
            XmlNode xmlPrompt = m_xmlDoc.SelectSingleNode("root/prompt[@id=" + iPromptID + "]");
            if (xmlPrompt != null)
            {
                _Popup(_GetHTML(iPromptID), fnCallback);
                if (bCheck) { MPlayerPrefab.SetInt("Prompt_" + iPromptID, 1); }
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Only arms the prompt; Update moves it from Delay to FadeIn once the activation time passes.
    /// </summary>
    private bool _Popup(string sHTML, Action fnCallback)
    {
        m_sHTML = sHTML;
        m_sHTML_backup = sHTML;
        // Dismissal is allowed from 2 s after activation, counted from the end of the delay.
        m_fActiveTime = Time.realtimeSinceStartup + m_fDelayTerm;
        m_fExpiredActiveTime = m_fActiveTime + m_fExpiredActiveTerm;
        m_fnOnInactivated = fnCallback;
        m_state = State.Delay;

        return true;
    }
    /// <summary>
    /// Clears every once-only flag so those prompts can appear again. An ID is cleared only when id
    /// is the first attribute of its prompt element.
    /// </summary>
    private void _Reset()
    {
        XmlNodeReader reader = new XmlNodeReader(m_xmlDoc);
        while (reader.Read())
        {
            if (reader.NodeType == XmlNodeType.Element && reader.Name.ToLower() == "prompt" &&
                reader.MoveToNextAttribute() && reader.Name.ToLower() == "id")
            {
                MPlayerPrefab.DeleteKey("Prompt_" + reader.Value);
            }
        }
    }

    /// <summary>
    /// Returns the rendered HTML of a table prompt without showing it.
    /// </summary>
    private string _GetHTML(int iPromptID)
    {
        return CUIHtml.PrintHTML(m_xmlDoc.SelectSingleNode("root/prompt[@id=" + iPromptID + "]"));
    }

    private static bool _HasKey(int iPromptID)
    {
        return MPlayerPrefab.HasKey("Prompt_" + iPromptID);
    }
    private static void _ScoreMode()
    {
        _ScoreMode(new ArrayList());
    }
    /// <summary>
    /// Sets score mode: vertical background and padding, a top-to-bottom slide, and rolling from
    /// entry 0. The change stays in effect until the next fade-out runs Uninitalize.
    /// </summary>
    private static void _ScoreMode(ArrayList list)
    {
        m_tBackground = null;
        m_sBackground = m_sBackgroundV;
        m_vLayoutAreaOffset = m_vLayoutAreaOffsetV;
        m_vLayoutAreaPadding = m_vLayoutAreaPaddingV;
        m_slideMode = SlideMode.TopBottom;
        PlaySound.PlayGlobalSound("effect_changeW_01");

        m_listScoreRollingResult = list;
        m_iScoreRollingIndex = 0;
    }
    private static void _SetLifeTime(float life)
    {
        m_fLifeTime = life;
    }

    //---- static interface -----
    static public bool Popup(int iPromptID)
    {
        return Popup(iPromptID, null, true);
    }
    /// <summary>
    /// Table prompts default to the once-only check; pass bCheck false to show them every time.
    /// </summary>
    static public bool Popup(int iPromptID, Action fnCallback)
    {
        return Popup(iPromptID, fnCallback, true);
    }
    static public bool Popup(int iPromptID, bool bCheck)
    {
        return Popup(iPromptID, null, bCheck);
    }
    /// <summary>
    /// Table prompts keep the current layout, which is horizontal unless a string popup has set
    /// score mode and its fade-out has not yet finished.
    /// </summary>
    static public bool Popup(int iPromptID, Action fnCallback, bool bCheck)
    {
        return Instance._Popup(iPromptID, fnCallback, bCheck);
    }

    static public bool Popup(string sHTML)
    {
        return Popup(sHTML, null);
    }
    /// <summary>
    /// String popups always enter score mode; with an empty list no counting runs, but the vertical
    /// layout and slide still apply.
    /// </summary>
    static public bool Popup(string sHTML, Action fnCallback)
    {
        return Popup(sHTML, fnCallback, new ArrayList());
    }
    /// <summary>
    /// The list must hold six int values in the rolling order for the counters to animate.
    /// </summary>
    static public bool Popup(string sHTML, Action fnCallback, ArrayList list)
    {
        _ScoreMode(list);
        return Instance._Popup(sHTML, fnCallback);
    }

    static public void Reset()
    {
        Instance._Reset();
    }

    static public bool HasKey(int iPromptID)
    {
        return _HasKey(iPromptID);
    }

    static public string GetHTML(int iPromptID)
    {
        return Instance._GetHTML(iPromptID);
    }

    /// <summary>
    /// Lifetime counts down only in Display; dismissal is forced once it drops below zero and the 2
    /// s input guard has passed.
    /// </summary>
    static public void SetLifeTime(float life)
    {
        _SetLifeTime(life);
    }
}
