/*
 * Draws and drives the in-battle HUD: health and experience bars, kill counts, buffs, wave and
 * reward text, the combo counter and the action buttons. These use fixed rects on the touch
 * layout, or a GUILayout bar in PC mode. Start computes every rect once from the screen-size
 * checks in CUICommon and loads the button icons, with grayscale copies for the not-ready look.
 * Update advances the flashing, fading and combo animations, and OnGUI reads the CMainPlayer's
 * state on every GUI event to draw. Input arrives through the UpdateInput coroutine (keys, mouse,
 * touch hit tests), JoystickController (gamepad polling) and IMGUI buttons, and all three call the
 * same On...Click handlers, which SetPromptMode can lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the player and scene references, the layout rects and the animation state that Update,
/// OnGUI and the input coroutine share; the rects are in GUI units and only hold real values after
/// Start has run.
/// </summary>
public class HUDController : MonoBehaviour
{
///////////////////////////////////////////////////////////////////////////////
// implement apis

    public GameObject JoysticObject { get { return joystickLeft; } }

///////////////////////////////////////////////////////////////////////////////
// variables

    // Main GameObject
    private GameObject objMain;
    // Player control pointer
    private CMainPlayer m_PC;
    // -Reference Object
    private GameObject m_pShop;
    /// <summary>
    /// Both panels are found by name and deactivated in Start. _OpenShopMenu and the close methods
    /// toggle them, and OnShopBtnClick uses the shop's active state to choose between opening and
    /// closing.
    /// </summary>
    private GameObject m_pPlayerInfol;

    // Button prompt modes
    private bool bSkillBtnPromptMode;
    /// <summary>
    /// While a flag is true, OnGUI draws that button as a bare background and its click handler
    /// returns at once; SetPromptMode sets all three.
    /// </summary>
    private bool bKnightBtnPromptMode;
    private bool bChangeBtnPromptMode;

    // -Gui
    public GUISkin skin;
    public Texture healthBackgroundTexture;
    public Texture healthHpBarTexture;
    public Texture healthExpBarTexture;
    public Texture healthHighlightTexture;
    public Texture healthGlassTexture;
    // Health Info GUI Rects
    private Rect healthBackgroundRect;
    private Rect healthHpBarRect;
    private Rect healthExpBarRect;
    private Rect healthHighlightRect;
    private Rect healthGlassRect;
    private Rect healthLVRect;
    /// <summary>
    /// Seconds between visibility toggles of the HP bar while health is low.
    /// </summary>
    public float healthFlashSpeed = 0.13f;
    /// <summary>
    /// Time carried toward the next toggle; healthHPVisible decides whether OnGUI draws the HP bar
    /// this frame.
    /// </summary>
    private float healthFlashTimePass;
    private bool healthHPVisible = true;

    // Reward Info GUI
    public Texture rewardSilverTexture;
    private HUDRewardText rewardText = new HUDRewardText();

    // Kill count GUI
    public Texture orzKillCountTexture;
    public Texture totalKillCountTexture;
    public Texture pvpKillCountTexture;
    public Texture dinosaurKillCountTexture;
    /// <summary>
    /// The icon's x is recomputed in every OnGUI from the length of the kill-count text, so it
    /// stays just left of the number.
    /// </summary>
    private Rect totalKillCountIconRect;
    private Rect totalKillCountRect;

    // Combo GUI
    private int curCombo;
    /// <summary>
    /// Time carried toward the next background frame, then toward the two-second hide delay once
    /// the last frame is reached.
    /// </summary>
    private float comboBackAnimeTime;
    private int curComboBGIndex;
    private bool comboVisible;
    /// <summary>
    /// Played in order as the combo pops up; the last frame is held and is the only one over which
    /// the digits are drawn.
    /// </summary>
    public Texture[] comboBackgroundTexture;
    public Texture comboTextTexture;
    /// <summary>
    /// Indexed by a decimal digit, so it needs ten entries.
    /// </summary>
    public Texture[] comboNumberTexture;
    /// <summary>
    /// One rect per digit place, index 0 being the ones digit; its length caps how many digits are
    /// drawn.
    /// </summary>
    public Rect[] comboNumberRect;
    /// <summary>
    /// Base position that Start shifts right and converts with NearScreen.
    /// </summary>
    private Rect comboBackgroundRect = new Rect(-156, 73, 311, 176);
    private Rect comboTextRect = new Rect(-19, 134, 130, 39);

    // - Joystick Link
    // Joystick Link GUI Rects
    // Joysticks
    public GameObject joystickPrefab;
    /// <summary>
    /// Prefab instance shown only when neither PC mode nor a connected gamepad is in use.
    /// </summary>
    private GameObject joystickObj;
    private GameObject joystickLeft;
    /// <summary>
    /// Prefab's pixel inset, read in Start before scaling; the change button and CheckButton are
    /// placed relative to it.
    /// </summary>
    private Rect joystickRect;
    private Rect changeBtnRect;

    // Shop - Rect
    private Rect shopBtnRect;
    public Texture shopBtnPromptTexture;

    // Action buttons
    public Texture sBtnBGTexture;
    /// <summary>
    /// Ids 1, 2 and 3 given to Init here are the ids ItemButtonClick dispatches on.
    /// </summary>
    private HUDItemButton healthItemBtn = new HUDItemButton();
    private HUDItemButton skillItemBtn = new HUDItemButton();
    private HUDItemButton knightItemBtn = new HUDItemButton();
    /// <summary>
    /// Opaque white restored after each tinted draw.
    /// </summary>
    private Color defGUIColor;

    // B Action buttons
    public Texture bBtnBoardTexture;
    public Texture bBtnBGTexture;

    public Texture[] autoFightTexture;
    /// <summary>
    /// Slots 1 and 3 hold the autoFightTexture entries; slots 0 and 2 are grayscale clones of them
    /// owned by this component.
    /// </summary>
    private Texture2D[] autoFightingIconTexture = new Texture2D[4];

    public Texture dodgeTexture;
    /// <summary>
    /// Slot 1 is dodgeTexture; slot 0 is its grayscale clone.
    /// </summary>
    private Texture2D[] dodgeIconTexture = new Texture2D[2];

    public Texture flowerTexture;

    /// <summary>
    /// Ring frames indexed 0..10 by gauge tenths, with 10 meaning full; the auto-fight border also
    /// cycles through them as an animation.
    /// </summary>
    public Texture[] goldLightBtnTexture;
    public Texture[] greenLightBtnTexture;
    public Texture[] orangeLightBtnTexture;

    /// <summary>
    /// Only its color and texture are used: UpdateSkillButton animates the alpha, and OnGUI uses it
    /// as the tint of every pulsing backlight.
    /// </summary>
    public GUITexture backlightBtnTexture;
    public Texture questionMark;
    /// <summary>
    /// Alpha change per second; the alpha bounces between fadeMinAlpha and fadeMaxAlpha.
    /// </summary>
    private float fadeSpeed = 0.9895f;
    private float fadeMaxAlpha = 0.4664f;
    private float fadeMinAlpha = 0.1275f;
    /// <summary>
    /// Direction of the backlight pulse, with true meaning the alpha is rising.
    /// </summary>
    private bool bFadeIn = true;

    private Rect bBtnBoardRect;
    private Rect autoFightingBtnRect;
    private Rect autoFightingIconRect;
    private Rect autoFightingGaugeRect;
    private Rect autoFightingBacklightRect;
    private Rect autoFightingTextRect;
    /// <summary>
    /// Grows by five per second while auto fighting, so its integer part steps the gold ring one
    /// frame every 0.2 s.
    /// </summary>
    private float autoFightButtonEffectTimer;

    private Rect skillBtnRect;
    private Rect skillIconRect;
    private Rect skillGaugeRect;
    private Rect skillBacklightRect;

    private Rect attackBtnRect;

    private Rect knightBtnRect;
    private Rect knightIconRect;
    /// <summary>
    /// Slot 0 grayscale (not ready), slot 1 color (ready); the same holds for knightIconTexture.
    /// </summary>
    private Texture2D[] skillIconTexture = new Texture2D[2];
    private Rect knightGaugeRect;
    private Rect knightBacklightRect;
    private Texture2D[] knightIconTexture = new Texture2D[2];

    // The templet friend object pointer
    private CNPCPlayer pFriend;
    // The position of the name tag above the friends head
    private Vector3 friendNameOffset = new Vector3(0, 0, -0.5f);

    // The disable time counter of the knight button
    private float knightBtnClickTimer;

    private Rect dodgeBtnRect;
    private Rect dodgeIconRect;
    private Rect dodgeGaugeRect;
    private Rect dodgeBacklightRect;

    private float dodgeBtnClickTimer;

    // Current wave number text
    private string currentWaveNum;
    /// <summary>
    /// Placed in Start relative to the shop button; the text comes from SetWaveNumber.
    /// </summary>
    private Rect currentWaveNumRect;
    /// <summary>
    /// Scratch point reused by CheckButton so no Vector2 is built per touch.
    /// </summary>
    private Vector2 touchPos;
    /// <summary>
    /// Set in Start from the saved level selection; they choose which kill record and which icon
    /// OnGUI shows.
    /// </summary>
    private bool bArenaOrz;
    private bool bArenaDinosaur;

    // flag if an external joystick is connected.
    private bool joy_connected = false;

    /// <summary>
    /// Filled in Start; DrawInputHint indexes it directly, so only keys added there can be hinted.
    /// </summary>
    private Dictionary<KeyCode, Texture> keyTextures = new Dictionary<KeyCode, Texture>();
    /// <summary>
    /// Toggled by the question-mark button in PC mode; while false, DrawInputHint draws nothing.
    /// </summary>
    private bool inputHint = true;

    /// <summary>
    /// Looked up by name on first use and cached. Unity's null check is also true for a destroyed
    /// object, so the lookup runs again after the controller is destroyed; it returns null if no
    /// such object exists.
    /// </summary>
    private MainController MainCtrl
    {

        get
        {
            if (controlleMain == null)
            {
                GameObject main_controller = GameObject.Find("MainController");
                if (main_controller)
                    controlleMain = main_controller.GetComponent<MainController>();
            }
            return controlleMain;
        }
    }
    /// <summary>
    /// Same lazy find-and-cache as MainCtrl, by the name PauseController.
    /// </summary>
    private PauseController PauseCtrl
    {

        get
        {
            if (controllerPause == null)
            {
                GameObject pause_controller = GameObject.Find("PauseController");
                if (pause_controller)
                    controllerPause = pause_controller.GetComponent<PauseController>();
            }
            return controllerPause;
        }
    }

    private Camera mainCamera;
    /// <summary>
    /// Same lazy lookup, by the MainCamera tag.
    /// </summary>
    private Camera MainCamera
    {
        get
        {
            if (mainCamera == null)
            {
                GameObject cameraObj = GameObject.FindGameObjectWithTag("MainCamera");
                if (cameraObj)
                    mainCamera = cameraObj.GetComponent<Camera>();
            }
            return mainCamera;
        }
    }

    // achievement push toast
    private AchievementPushToast achievementToast;
    /// <summary>
    /// Optional; every caller checks for null, so the HUD works without a toast object.
    /// </summary>
    private AchievementPushToast AchievementToast
    {
        get
        {
            if (achievementToast == null)
            {
                GameObject toast = GameObject.Find("AchievementPushToast");
                if (toast != null)
                    achievementToast = toast.GetComponent<AchievementPushToast>();
            }
            return achievementToast;
        }
    }

    ///////////////////////////////////////////////////////////////////////////////
	// implementation
    void OnDestroy()
    {
        // Hands back the helper objects, then destroys only the grayscale clones in slots 0 and 2.
        // Those clones were made by _CloneGrayscaleTexture and are owned here; the color slots
        // point at loaded or assigned assets and are only cleared.
        rewardText.Release();
        healthItemBtn.Release();
        skillItemBtn.Release();
        knightItemBtn.Release();
        Destroy(autoFightingIconTexture[0]);
        Destroy(autoFightingIconTexture[2]);
        Destroy(skillIconTexture[0]);
        Destroy(knightIconTexture[0]);
        Destroy(dodgeIconTexture[0]);
        // The color textures are dropped, not destroyed, because they are shared assets.
        autoFightingIconTexture[1] = null;
        autoFightingIconTexture[3] = null;
        skillIconTexture[1] = null;
        knightIconTexture[1] = null;
        dodgeIconTexture[1] = null;

        MRelease.ClearAllObjectPoint(this);
    }

	/// <summary>
	/// Builds the whole layout once: the health panel, shop and board rects are placed first,
	/// because every other rect is an offset from one of them. The joystick must be instantiated
	/// before the change button, and the change button and knight gauge must exist before the
	/// auto-fight button, which sits between them.
	/// </summary>
	void Start()  //What: Activate on start up 
    {
        // The static flag lives on across scenes, so each new HUD starts visible.
        hideHud = false;

        // load pc input texts
        keyTextures[KeyCode.Tab] = Resources.Load<Texture>("Texture/Input/k1_t_p01");
        keyTextures[KeyCode.Space] = Resources.Load<Texture>("Texture/Input/k1_t_p02");
        keyTextures[KeyCode.Escape] = Resources.Load<Texture>("Texture/Input/k1_t_p03");
        keyTextures[KeyCode.Alpha1] = Resources.Load<Texture>("Texture/Input/k1_t_p04");
        keyTextures[KeyCode.Alpha2] = Resources.Load<Texture>("Texture/Input/k1_t_p05");
        keyTextures[KeyCode.Alpha3] = Resources.Load<Texture>("Texture/Input/k1_t_p06");
        keyTextures[KeyCode.KeypadPlus] = Resources.Load<Texture>("Texture/Input/k1_t_p07");
        keyTextures[KeyCode.KeypadMinus] = Resources.Load<Texture>("Texture/Input/k1_t_p08");
        keyTextures[KeyCode.LeftShift] = Resources.Load<Texture>("Texture/Input/k1_t_p09");
        keyTextures[KeyCode.RightShift] = Resources.Load<Texture>("Texture/Input/k1_t_p09");
        keyTextures[KeyCode.LeftControl] = Resources.Load<Texture>("Texture/Input/k1_t_p10");
        keyTextures[KeyCode.RightControl] = Resources.Load<Texture>("Texture/Input/k1_t_p10");
        keyTextures[KeyCode.LeftAlt] = Resources.Load<Texture>("Texture/Input/k1_t_p11");
        keyTextures[KeyCode.RightAlt] = Resources.Load<Texture>("Texture/Input/k1_t_p11");
        keyTextures[KeyCode.Backspace] = Resources.Load<Texture>("Texture/Input/k1_t_p12");
        keyTextures[KeyCode.T] = Resources.Load<Texture>("Texture/Input/k1_t_p13");
        keyTextures[KeyCode.Return] = Resources.Load<Texture>("Texture/Input/k1_t_p14");

        // Only a fresh start of these two levels (Selected_Continue 0) switches the kill counter
        // to a per-arena record.
        if (MPlayerPrefab.GetInt("Selected_Level", 0) == 10002 && MPlayerPrefab.GetInt("Selected_Continue", 0) == 0)
            bArenaOrz = true;

        if (MPlayerPrefab.GetInt("Selected_Level", 0) == 10004 && MPlayerPrefab.GetInt("Selected_Continue", 0) == 0)
            bArenaDinosaur = true;

        CUICommon.AutoReplaceAllTextures(this, "ScenePageData/FightingHUD/ENG/");

        // May be null; OnGUI then skips the friend's name tag.
        pFriend = MainCtrl.GetFriend();

        objMain = GameObject.FindGameObjectWithTag("main_control");
        if (objMain)
        {
            // Icons depend on the player's mode, weapon and mount, so they load only once the
            // player is known.
            m_PC = MainCtrl.GetPlayer();

            _LoadSkillIcon();
            _LoadKnightIcon();
            _LoadDodgeIcon();
        }

        defGUIColor = Color.white;
        defGUIColor.a = 1;

        // Reference Object
        m_pShop = GameObject.Find("FightingShop");
        // Panels start hidden and are shown only through _OpenShopMenu.
        if (m_pShop)
            m_pShop.SetActive(false);
        m_pPlayerInfol = GameObject.Find("PlayerInfoHUD");
        if (m_pPlayerInfol)
            m_pPlayerInfol.SetActive(false);

        // Values here are in the 960x640-style base units; on 1136x640 the panel is pulled left by
        // the horizontal offset plus 25.
        healthBackgroundRect.x = 16;
        healthBackgroundRect.y = 13;
        if (CUICommon.Is1136x640)
        {
            healthBackgroundRect.x -= Mathf.Abs(CUICommon.OffsetX) + 25;
        }

        // Size comes from the texture. NearScreen is applied before the bars and labels are offset
        // from this rect, so they move with it.
        healthBackgroundRect.width = healthBackgroundTexture.width;
        healthBackgroundRect.height = healthBackgroundTexture.height;
        healthBackgroundRect = CUICommon.NearScreen(healthBackgroundRect);
        healthHpBarRect.x = healthBackgroundRect.x + 83;
        healthHpBarRect.y = healthBackgroundRect.y + 21.6f;
        // Widths start at zero; OnGUI sets them from HP and experience each time it draws.
        healthHpBarRect.width = 0;
        healthHpBarRect.height = healthHpBarTexture.height;
        healthExpBarRect.x = healthBackgroundRect.x + 80;
        healthExpBarRect.y = healthBackgroundRect.y + 47;
        healthExpBarRect.width = 0;
        healthExpBarRect.height = healthExpBarTexture.height;
        healthHighlightRect.x = healthBackgroundRect.x + 80;
        healthHighlightRect.y = healthBackgroundRect.y + 26;
        healthHighlightRect.width = healthHighlightTexture.width;
        healthHighlightRect.height = healthHighlightTexture.height;
        healthGlassRect.x = healthBackgroundRect.x + 1;
        healthGlassRect.y = healthBackgroundRect.y + 1;
        healthGlassRect.width = healthGlassTexture.width;
        healthGlassRect.height = healthGlassTexture.height;
        healthLVRect.x = healthBackgroundRect.x + 29;
        healthLVRect.y = healthBackgroundRect.y + 37;

        // The two known resolutions use fixed x values; any other screen uses the formula below.
        if (CUICommon.Is960x640)
        {
            shopBtnRect.x = 904;
        }
        else if (CUICommon.Is1136x640)
        {
            shopBtnRect.x = 1004;
        }
        else
        {
            // Keeps the button the same scaled distance from the right edge as in the base layout.
            // For example, with Screen.width 2000, ScaleX 2 and a base gap (BaseX - 904) of 60, x
            // = (2000 - 120) / 2 = 940 base units.
            shopBtnRect.x = (Screen.width - (CUICommon.BaseX - 904) * CUICommon.ScaleX) / CUICommon.ScaleX;
        }
        shopBtnRect.y = 13.5f;
        shopBtnRect.width = 74;
        shopBtnRect.height = 74;
        shopBtnRect = CUICommon.NearScreen(shopBtnRect);

        // Wave label and reward text are placed left of the shop button, so they follow it on
        // every resolution.
        currentWaveNumRect.x = shopBtnRect.x - 282;
        currentWaveNumRect.y = 37;
        currentWaveNumRect = CUICommon.NearScreen(currentWaveNumRect);

        rewardText.Init(this);
        rewardText.SetPosition(shopBtnRect.x - 182, 35);
        rewardText.SetReward(0, 0);

        // Kill count sits under the health panel; its icon x is recomputed per frame in OnGUI.
        totalKillCountRect.x = healthBackgroundRect.x + 230;
        totalKillCountRect.y = healthBackgroundRect.y + 65;
        totalKillCountIconRect.x = totalKillCountRect.x - 20;
        totalKillCountIconRect.y = healthBackgroundRect.y + 65;
        totalKillCountIconRect.width = 26;
        totalKillCountIconRect.height = 22;

        if (CUICommon.Is1136x640)
        {
            // On 1136x640 the combo moves left by the absolute horizontal offset, then right by a
            // net 152; on other screens it moves right by 172.
            comboBackgroundRect.x += -Mathf.Abs(CUICommon.OffsetX) + 172 - 20;
            comboTextRect.x += -Mathf.Abs(CUICommon.OffsetX) + 172 - 20;
        }
        else
        {
            comboBackgroundRect.x += 172;
            comboTextRect.x += 172;
        }
        comboBackgroundRect = CUICommon.NearScreen(comboBackgroundRect);
        comboTextRect = CUICommon.NearScreen(comboTextRect);

        // Each digit rect gets the same shift as the combo background so the number stays inside
        // it.
        for (int i = 0; i != comboNumberRect.Length; i++)
        {
            if (CUICommon.Is1136x640)
            {
                comboNumberRect[i].x += -Mathf.Abs(CUICommon.OffsetX) + 172 - 20;
            }
            else
            {
                comboNumberRect[i].x += 172;
            }
            comboNumberRect[i] = CUICommon.NearScreen(comboNumberRect[i]);
        }

        // Action-button board, anchored bottom right; the same right- and bottom-edge formula as
        // the shop button is used on other screens.
        if (CUICommon.Is960x640)
        {
            bBtnBoardRect.x = 692;
            bBtnBoardRect.y = 434;
        }
        else if (CUICommon.Is1136x640)
        {
            bBtnBoardRect.x = 780;
            bBtnBoardRect.y = 434;
        }
        else
        {
            bBtnBoardRect.x = (Screen.width - (CUICommon.BaseX - 692) * CUICommon.ScaleX) / CUICommon.ScaleX;
            bBtnBoardRect.y = (Screen.height - (CUICommon.BaseY - 434) * CUICommon.ScaleY) / CUICommon.ScaleY;
        }
        bBtnBoardRect.width = bBtnBoardTexture.width;
        bBtnBoardRect.height = bBtnBoardTexture.height;
        bBtnBoardRect = CUICommon.NearScreen(bBtnBoardRect);

        // Each round button is a 120x120 gauge ring. Its button is offset by (7, 5) and its icon
        // by (27, 25), and its 170x170 backlight starts 25 units up and left, so the glow extends
        // 25 units past the ring on every side.
        skillGaugeRect.x = bBtnBoardRect.x + 199;
        skillGaugeRect.y = bBtnBoardRect.y + 14;
        skillGaugeRect.width = 120;
        skillGaugeRect.height = 120;
        skillBtnRect.x = skillGaugeRect.x + 7;
        skillBtnRect.y = skillGaugeRect.y + 5;
        skillBtnRect.width = 120;
        skillBtnRect.height = 120;
        skillIconRect.x = skillGaugeRect.x + 27;
        skillIconRect.y = skillGaugeRect.y + 25;
        skillIconRect.width = 66;
        skillIconRect.height = 66;
        skillBacklightRect.x = skillGaugeRect.x - 25;
        skillBacklightRect.y = skillGaugeRect.y - 25;
        skillBacklightRect.width = 170;
        skillBacklightRect.height = 170;

        // The attack button is the largest at 170x170 and overlaps the skill button's lower edge;
        // CheckButton tests attack first.
        attackBtnRect.x = bBtnBoardRect.x + 127;
        attackBtnRect.y = bBtnBoardRect.y + 127;
        attackBtnRect.width = 170;
        attackBtnRect.height = 170;

        knightGaugeRect.x = bBtnBoardRect.x + 13;
        knightGaugeRect.y = bBtnBoardRect.y + 200;
        knightGaugeRect.width = 120;
        knightGaugeRect.height = 120;
        knightBtnRect.x = knightGaugeRect.x + 7;
        knightBtnRect.y = knightGaugeRect.y + 5;
        knightBtnRect.width = 120;
        knightBtnRect.height = 120;
        knightIconRect.x = knightGaugeRect.x + 27;
        knightIconRect.y = knightGaugeRect.y + 25;
        knightIconRect.width = 66;
        knightIconRect.height = 66;
        knightBacklightRect.x = knightGaugeRect.x - 25;
        knightBacklightRect.y = knightGaugeRect.y - 25;
        knightBacklightRect.width = 170;
        knightBacklightRect.height = 170;

        dodgeGaugeRect.x = bBtnBoardRect.x + 40;
        dodgeGaugeRect.y = bBtnBoardRect.y + 40;
        dodgeGaugeRect.width = 120;
        dodgeGaugeRect.height = 120;
        dodgeBtnRect.x = dodgeGaugeRect.x + 7;
        dodgeBtnRect.y = dodgeGaugeRect.y + 5;
        dodgeBtnRect.width = 120;
        dodgeBtnRect.height = 120;
        dodgeIconRect.x = dodgeGaugeRect.x + 27;
        dodgeIconRect.y = dodgeGaugeRect.y + 25;
        dodgeIconRect.width = 66;
        dodgeIconRect.height = 66;
        dodgeBacklightRect.x = dodgeGaugeRect.x - 25;
        dodgeBacklightRect.y = dodgeGaugeRect.y - 25;
        dodgeBacklightRect.width = 170;
        dodgeBacklightRect.height = 170;

        // Item buttons
        skillItemBtn.Init(this, 2, m_PC.GetEquipAngryGaugeItem(), sBtnBGTexture);
        skillItemBtn.SetItemNumber(m_PC.GetItemCount(m_PC.GetEquipAngryGaugeItem()));
        skillItemBtn.SetPosition(bBtnBoardRect.x + 224, bBtnBoardRect.y + 30);
        // The skill item button slides straight up to 77 units above the board when popped.
        skillItemBtn.SetMovePosition(new Vector2(skillItemBtn.PositionX, skillItemBtn.PositionY), new Vector2(skillItemBtn.PositionX, (bBtnBoardRect.y - 77)));
        skillItemBtn.Visible = false;
        knightItemBtn.Init(this, 3, m_PC.GetEquipKnightGaugeItem(), sBtnBGTexture);
        knightItemBtn.SetItemNumber(m_PC.GetItemCount(m_PC.GetEquipKnightGaugeItem()));
        knightItemBtn.SetPosition(bBtnBoardRect.x + 30, bBtnBoardRect.y + 233);
        // The knight item button slides left to 75 units before the board.
        knightItemBtn.SetMovePosition(new Vector2(knightItemBtn.PositionX, knightItemBtn.PositionY), new Vector2((bBtnBoardRect.x - 75), knightItemBtn.PositionY));
        knightItemBtn.Visible = false;
        // Get player's best health item
        if (m_PC.HaveItem(m_PC.GetEquipHealthItem()))
        {
            healthItemBtn.Init(this, 1, m_PC.GetEquipHealthItem(), sBtnBGTexture);
            healthItemBtn.SetItemNumber(m_PC.GetItemCount(m_PC.GetEquipHealthItem()));
        }
        else
        {
            // When the equipped health item is not owned, the best owned one is equipped and shown
            // instead.
            int healthItemID = m_PC.GetHadBestHealthItem();
            m_PC.EquipItem(healthItemID);
            healthItemBtn.Init(this, 1, healthItemID, sBtnBGTexture);
            healthItemBtn.SetItemNumber(m_PC.GetItemCount(healthItemID));
        }
        // Default offset above the board; the two fixed resolutions use -164 instead.
        healthItemBtn.SetPosition(bBtnBoardRect.x + 227, bBtnBoardRect.y - 196);
        if (CUICommon.Is960x640 || CUICommon.Is1136x640)
        {
            healthItemBtn.SetPosition(bBtnBoardRect.x + 227, bBtnBoardRect.y - 164);
        }

        // The stick is a child named Joystick; it is renamed, and JoysticObject exposes it.
        joystickObj = Instantiate(joystickPrefab) as GameObject;
        joystickLeft = joystickObj.transform.Find("Joystick").gameObject;
        joystickLeft.name = "Joystick Left";
        // Read before CUICommon.Scale runs, so it keeps the prefab's unscaled inset that the
        // change button offsets use.
        joystickRect = joystickObj.GetComponent<GUITexture>().pixelInset;
        CUICommon.Scale(joystickObj.GetComponent<GUITexture>());

        // Change button is placed relative to the joystick, with a bottom-edge formula for other
        // screens.
        if (CUICommon.Is960x640)
        {
            changeBtnRect.x = joystickRect.x + 258;
            changeBtnRect.y = joystickRect.y + 608;
        }
        else if (CUICommon.Is1136x640)
        {
            changeBtnRect.x = joystickRect.x + 170;
            changeBtnRect.y = joystickRect.y + 608;
        }
        else
        {
            changeBtnRect.x = joystickRect.x + 226;
            changeBtnRect.y = (Screen.height - (CUICommon.BaseY - (joystickRect.y + 672)) * CUICommon.ScaleY) / CUICommon.ScaleY;
        }
        changeBtnRect.width = 94;
        changeBtnRect.height = 94;

        // Horizontal midpoint between the change button and the knight gauge, in the same row as
        // the knight gauge.
        autoFightingGaugeRect.x = (changeBtnRect.x + knightGaugeRect.x) / 2;
        autoFightingGaugeRect.y = (bBtnBoardRect.y) + 200;
        autoFightingGaugeRect.width = 120;
        autoFightingGaugeRect.height = 120;
        autoFightingBtnRect.x = autoFightingGaugeRect.x + 7;
        autoFightingBtnRect.y = autoFightingGaugeRect.y + 5;
        autoFightingBtnRect.width = 120;
        autoFightingBtnRect.height = 120;
        autoFightingIconRect.x = autoFightingGaugeRect.x + 27;
        autoFightingIconRect.y = autoFightingGaugeRect.y + 25;
        autoFightingIconRect.width = 66;
        autoFightingIconRect.height = 66;
        autoFightingBacklightRect.x = autoFightingGaugeRect.x - 25;
        autoFightingBacklightRect.y = autoFightingGaugeRect.y - 25;
        autoFightingBacklightRect.width = 170;
        autoFightingBacklightRect.height = 170;
        autoFightingTextRect.x = autoFightingGaugeRect.x + 85;
        autoFightingTextRect.y = autoFightingGaugeRect.y + 79;
        autoFightingTextRect.width = 100;
        autoFightingTextRect.height = 50;

        // The toast is given the player here because the player is only known once Start has run.
        if (AchievementToast != null)
            AchievementToast.SetPlayer(m_PC);

        // Zero means the saved guide step is used rather than a new one.
        SetPromptMode(0);
    }


	void Update()
	{
        // Animations advance here, while drawing happens in OnGUI, so the timers run once per
        // frame and not once per GUI event.
        UpdateHPBar();
        UpdateSkillButton();
        UpdateComboAnime();

        skillItemBtn.Update();
        knightItemBtn.Update();
        rewardText.Update();

        JoystickController();

        // Counts down from the 2 seconds set after a knight switch and stops at zero.
        if (knightBtnClickTimer > 0)
        {
            knightBtnClickTimer -= Time.deltaTime;
            if (knightBtnClickTimer < 0)
                knightBtnClickTimer = 0;
        }
    }

    /// <summary>
    /// Set in OnGUI_PcMode when the full-screen invisible button catches a click no other control
    /// took; UpdateInput reads it at frame end, then clears it.
    /// </summary>
    public bool clickOnScene { get; private set; }

    /// <summary>
    /// Each enable starts a fresh input coroutine, and mouseDir is reset so no stale direction
    /// carries over.
    /// </summary>
    void OnEnable()
    {
        mouseDir = Vector2.zero;
        StartCoroutine(UpdateInput());
    }

    /// <summary>
    /// mouseDir is static and readable by other code, so it is zeroed when this HUD stops.
    /// </summary>
    void OnDisable()
    {
        mouseDir = Vector2.zero;
    }
    
    /// <summary>
    /// Toggled with Shift+U; OnGUI draws nothing while it is true, and PC-mode mouse clicks then
    /// count as scene clicks.
    /// </summary>
    public static bool hideHud { get; private set; }

    /// <summary>
    /// Normalized screen direction from the player to the mouse, with y negated; set in PC mode on
    /// scene clicks.
    /// </summary>
    public static Vector2 mouseDir { get; private set; }
    
    /// <summary>
    /// Runs once per frame in two halves. Keyboard and touch input is handled after the first
    /// yield; after the end-of-frame wait, OnGUI has run, so clickOnScene is known and mouse clicks
    /// can be turned into attacks or dodges.
    /// </summary>
    IEnumerator UpdateInput()
    {
        while (isActiveAndEnabled)
        {
            // Yielding first means no input is read on the frame the coroutine starts.
            yield return null;           

            // In knight mode the direction halves each frame so it fades out; otherwise it is
            // cleared and only a fresh click sets it.
            mouseDir = m_PC.IsKnightMode ? mouseDir * 0.5f : Vector2.zero;
            // Mouse state is captured now, because it is used after the end-of-frame wait.
            var mouse0 = Input.GetMouseButton(0);
            var mouse0Up = Input.GetMouseButtonUp(0);
            var mouse1Down = Input.GetMouseButtonDown(1);

            // The else-if chain handles at most one key per frame, with Escape first; the shop
            // then opens instead of any action.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnShopBtnClick();
            }
            else if (Input.GetKeyDown(KeyCode.Return))
            {
                OnAttackBtnClick();
            }
            else if (Input.GetKeyDown(KeyCode.Space))
            {
                OnDodgeBtnClick();
            }
            else if (Input.GetKeyDown(KeyCode.Tab))
            {
                OnChangeBtnClick();
            }
            else if (Input.GetKeyDown(KeyCode.T))
            {
                OnAutoFightingBtnClick();
            }
            else if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                // Key 1 acts like the skill button: it uses the skill item while that button is
                // popped up, otherwise it tries the skill. Key 2 does the same for the knight
                // button.
                if (skillItemBtn.Visible)
                {
                    OnSkillItemBtnClick();
                }
                else
                {
                    OnSkillBtnClick();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                if (knightItemBtn.Visible)
                {
                    OnKnightItemBtnClick();
                }
                else
                {
                    OnKnightBtnClick();
                }
            }
            else if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                OnHealthItemBtnClick();
            }            

            // On the touch layout a touch that begins is hit-tested once against the HUD buttons.
            // The shop button answers in OnGUI, and the joystick (10) reads its own touches.
            if (!CommonData.pcMode && MGameInput.IsTouchBegan())
            {
                switch (CheckButton(MGameInput.PositionFromLeftTop.x, MGameInput.PositionFromLeftTop.y))
                {
                    case 1: OnAttackBtnClick(); break;
                    // Touches on the skill and knight buttons behave like keys 1 and 2, while
                    // touches on the item buttons themselves use the item directly.
                    case 2:
                        if (skillItemBtn.Visible)
                        {
                            OnSkillItemBtnClick();
                        }
                        else
                        {
                            OnSkillBtnClick();
                        }
                        break;
                    case 3:
                        if (knightItemBtn.Visible)
                        {
                            OnKnightItemBtnClick();
                        }
                        else
                        {
                            OnKnightBtnClick();
                        }
                        break;
                    case 4: OnHealthItemBtnClick(); break;
                    case 5: OnSkillItemBtnClick(); break;
                    case 6: OnKnightItemBtnClick(); break;
                    case 7: OnChangeBtnClick(); break;
                    case 11: OnAutoFightingBtnClick(); break;
                    case 12: OnDodgeBtnClick(); break;
                }
            }

            // Shift+U flips the HUD's visibility; the check runs whatever else was pressed this
            // frame.
            if (Input.GetKeyDown(KeyCode.U))
            {
                if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
                {
                    hideHud = !hideHud;                    
                }
            }

            // Waiting here lets this frame's OnGUI set clickOnScene before it is read.
            yield return CDaemon.waitForEndOfFrame;

            if (CommonData.pcMode)
            {
                // Mouse clicks count only when no HUD control took them, or when the HUD is hidden
                // and there is nothing to take them.
                if (clickOnScene || hideHud)
                {
                    if (mouse0 || mouse0Up || mouse1Down)
                    {
                        // Vector from the player's projected screen position to the cursor, both
                        // in screen pixels with y up.
                        Vector3 dir = Input.mousePosition - Camera.main.WorldToScreenPoint(MainCtrl.GetMainPC().transform.position);
                        mouseDir = dir.normalized;
                        // The y sign is flipped after normalizing.
                        mouseDir = new Vector2(mouseDir.x, -mouseDir.y);

                        if (mouse0Up)
                        {
                            OnAttackBtnClick();
                        }
                        else if (mouse1Down)
                        {
                            OnDodgeBtnClick();
                        }
                    }
                }
            }

            // Cleared every frame, so a click affects only the frame that set it.
            clickOnScene = false;
        }
    }


    // handle joystick button events.
    void JoystickController()
    {
        // With PC mode, or with a gamepad in use and connected, the on-screen stick is hidden and
        // the gamepad is polled. Otherwise the stick is shown and nothing is polled. Because &&
        // binds tighter than ||, PC mode alone is enough.
        if (CommonData.pcMode || CommonData.UseJoystick && CDaemon<CGamePadController>.Instance.IsJoystickConnect())
            joystickObj.SetActive(false);
        else
        {
            joystickObj.SetActive(true);
            return;
        }

        // The start button is handled before the pause check, so it can open or close the shop
        // while the game is paused. It closes when the player info panel is showing, otherwise it
        // goes through OnShopBtnClick.
        if (CDaemon<CGamePadController>.Instance.StartPress())
        {
            Debug.Log("joystick start press");
            if (m_pPlayerInfol != null && m_pPlayerInfol.activeSelf)
            {
                CloseHUDShop();
            }
            else
                OnShopBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.TestPress())
        {
            Debug.Log("joystick test press");
        }

        // Every action below is ignored while the game or input is paused.
        if (PauseCtrl.IsPauseGame || PauseCtrl.IsPauseInput)
            return;

        if (CDaemon<CGamePadController>.Instance.AtkPress())
        {
            Debug.Log("joystick atk press");
            OnAttackBtnClick();
        }

        // The skill and knight buttons follow the same item-or-action rule as keys 1 and 2; the
        // potion buttons call the item handlers directly.
        if (CDaemon<CGamePadController>.Instance.SkillPress())
        {
            Debug.Log("joystick skill press");
            if (skillItemBtn.Visible)
            {
                OnSkillItemBtnClick();
            }
            else
                OnSkillBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.KnightPress())
        {
            Debug.Log("joystick knight press");
            if (knightItemBtn.Visible)
            {
                OnKnightItemBtnClick();
            }
            else
                OnKnightBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.ChangePress())
        {
            Debug.Log("joystick change press");
            OnChangeBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.DodgePress())
        {
            Debug.Log("joystick dodge press");
            OnDodgeBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.DrinkRedPotion())
        {
            Debug.Log("joystick drink red potion");
            OnHealthItemBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.DrinkKnightPotion())
        {
            Debug.Log("joystick drink knight potion");
            OnKnightItemBtnClick();
        }

        if (CDaemon<CGamePadController>.Instance.DrinkSkillPotion())
        {
            Debug.Log("joystick drink skill potion");
            OnSkillItemBtnClick();
        }
    }

    /// <summary>
    /// Above 25% of MaxHP the bar stays visible. At or below it, the bar blinks: with MaxHP 400 it
    /// blinks from HP 100 down, toggling every healthFlashSpeed seconds.
    /// </summary>
    void UpdateHPBar()
    {
        if (m_PC.HP > m_PC.MaxHP * 0.25f)
        {
            healthHPVisible = true;
        }
        else if (m_PC.HP <= m_PC.MaxHP * 0.25f)
        {
            healthFlashTimePass += Time.deltaTime;

            // Subtracting the period rather than resetting to zero keeps the remainder, so the
            // blink rate does not drift with frame time.
            if (healthFlashTimePass > healthFlashSpeed)
            {
                healthFlashTimePass -= healthFlashSpeed;

                // Flashing
                if (healthHPVisible)
                {
                    healthHPVisible = false;
                }
                else
                {
                    healthHPVisible = true;
                }
            }
        }
    }

    /// <summary>
    /// Pulses the shared backlight alpha: it rises at fadeSpeed per second until it passes
    /// fadeMaxAlpha, then falls until it drops below fadeMinAlpha.
    /// </summary>
    void UpdateSkillButton()
    {
        Color tempcolor = backlightBtnTexture.color;
        if (bFadeIn)
        {
            tempcolor.a += Time.deltaTime * fadeSpeed;
            if (tempcolor.a > fadeMaxAlpha)
            {
                bFadeIn = false;
            }
        }
        else
        {
            tempcolor.a -= Time.deltaTime * fadeSpeed;
            if (tempcolor.a < fadeMinAlpha)
            {
                bFadeIn = true;
                // Only the lower bound is clamped; the upper side may overshoot fadeMaxAlpha by
                // one frame's step before turning.
                tempcolor.a = fadeMinAlpha;
            }
        }
        backlightBtnTexture.color = tempcolor;
    }

    /// <summary>
    /// A new nonzero combo restarts the pop-in. The background then advances at most one frame per
    /// Update once 0.015 s has gathered, holds on its last frame, and hides two seconds later.
    /// </summary>
    void UpdateComboAnime()
    {
        // Combo Num
        if (curCombo != MainCtrl.comboValue)
        {
            curCombo = MainCtrl.comboValue;
            // The clamp keeps the value between 0 and 9999; the number of digits drawn is further
            // limited by comboNumberRect.
            curCombo = Mathf.Clamp(curCombo, 0, 9999);
            // A drop to zero does not restart the animation, so the last shown count finishes its
            // hold and hides.
            if (curCombo > 0)
            {
                comboBackAnimeTime = 0;
                curComboBGIndex = 0;
                comboVisible = true;
            }
        }
        else if (curComboBGIndex < comboBackgroundTexture.Length - 1)
        {
            // Only one frame step is taken per Update, so at 60 fps every frame step takes about
            // 0.0167 s rather than 0.015 s.
            comboBackAnimeTime += Time.deltaTime;
            if (comboBackAnimeTime > 0.015f)
            {
                comboBackAnimeTime -= 0.015f;
                curComboBGIndex++;
            }
        }
        else
        {
            comboBackAnimeTime += Time.deltaTime;
            // comboBackAnimeTime keeps counting from the last frame step, so the two-second hold
            // begins then.
            if (comboBackAnimeTime > 2)
            {
                comboVisible = false;
            }
        }
    }

    /// <summary>
    /// Runs for every GUI event, not once per frame: each pass sets the skin, depth and scale
    /// matrix, disables controls while paused, then draws the shared top HUD. After that it either
    /// hands off to OnGUI_PcMode or draws the fixed touch layout.
    /// </summary>
    void OnGUI()
    {
        if (hideHud) return;

        GUI.skin = skin;

        // A very low depth draws this HUD in front of OnGUI scripts with higher depth values.
        GUI.depth = int.MinValue + 11;
        //With scaling code
        if (CUICommon.Is960x640 || CUICommon.Is1136x640)
        {
            // The two known resolutions use a prepared matrix; others scale uniformly by vScale
            // from the origin.
            GUI.matrix = CUICommon.GUIMatrix;
        }
        //orginal code
        else
        {
            Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, CUICommon.vScale);
            GUI.matrix = matrix;
        }

        // Pause Controll
        if (PauseCtrl.IsPauseGame || PauseCtrl.IsPauseInput)
        {
            // Disabling GUI makes every button below inert while paused, though everything is
            // still drawn.
            GUI.enabled = false;
        }
        else
        {
            GUI.enabled = true;
        }

        // Name tag centered 128 units either side of the friend's projected position, 0.5 units
        // back along z.
        if (pFriend != null)
        {
            Vector2 cPos2 = CUICommon.WorldToGUIPoint(pFriend.APPosition + friendNameOffset, Camera.main);
            Rect textRect2 = new Rect(cPos2.x - 128, cPos2.y - 16, 256, 32);
            CUICommon.DrawLabelWithDynamicFont(textRect2, pFriend.m_sName, "Arial", 20, TextAnchor.UpperCenter, Color.white);
        }

        GUI.DrawTexture(healthBackgroundRect, healthBackgroundTexture);
        if (healthHPVisible)
        {
            // The full bar is 201 units wide. For example, HP 50 of MaxHP 200 gives 0.25 * 201 =
            // 50.25.
            healthHpBarRect.width = ((float)m_PC.HP / m_PC.MaxHP) * 201;
            GUI.DrawTexture(healthHpBarRect, healthHpBarTexture);
        }
        // A level-up requirement of 0 or less leaves the bar empty, so there is no division by
        // zero.
        if (m_PC.GetLvUpExp() > 0)
        {
            healthExpBarRect.width = ((float)m_PC.lExp / m_PC.GetLvUpExp()) * 201;
        }
        else
        {
            healthExpBarRect.width = 0;
        }
        GUI.DrawTexture(healthExpBarRect, healthExpBarTexture);
        GUI.DrawTexture(healthHighlightRect, healthHighlightTexture);
        GUI.DrawTexture(healthGlassRect, healthGlassTexture);
        GUI.Label(healthLVRect, m_PC.LV.ToString(), "LvText");

        // Draw kill count (left top)
        int totalKillCount = MPlayerPrefab.GetInt("Record_Total_Kill", 0);

        // In the two arenas the per-arena record replaces the total kill count.
        if (bArenaOrz)
            totalKillCount = MPlayerPrefab.GetInt("Record_Orz_Kill", 0);
        if (bArenaDinosaur)
            totalKillCount = MPlayerPrefab.GetInt("Record_Dinosaur_Kill", 0);

        // Capped at nine digits so the label cannot grow past its layout.
        if (totalKillCount > 999999999)
            totalKillCount = 999999999;
        string killCountString = "x " + totalKillCount.ToString("N0");
        // The icon shifts 10 units left per character after the first. For example, "x 12,345" has
        // 8 characters, which puts the icon 70 units left of the label.
        totalKillCountIconRect.x = totalKillCountRect.x - (killCountString.Length - 1) * 10;
        CUICommon.DrawLabel(totalKillCountRect, killCountString, "TotalKillCount");

        if (bArenaOrz)
            GUI.DrawTexture(totalKillCountIconRect, orzKillCountTexture);
        else if (bArenaDinosaur)
            GUI.DrawTexture(totalKillCountIconRect, dinosaurKillCountTexture);
        else
            GUI.DrawTexture(totalKillCountIconRect, totalKillCountTexture);

        // In PvP a second row with the PvP kill record is drawn one icon height lower, using the
        // same width rule.
        if (MainController.pvp)
        {
            killCountString = string.Format("x {0:N0}", MPlayerPrefab.GetInt("Record_PvP_Kill", 0));
            Rect pkPosition = new Rect(totalKillCountRect);
            Rect pkIconPosition = new Rect(totalKillCountIconRect);
            pkIconPosition.x = totalKillCountRect.x - (killCountString.Length - 1) * 10;
            pkIconPosition.y += pkIconPosition.height;
            pkPosition.y += pkIconPosition.height;
            GUI.DrawTexture(pkIconPosition, pvpKillCountTexture);
            CUICommon.DrawLabel(pkPosition, killCountString, "TotalKillCount");
        }

        //draw buff
        int displayBuffCount = 0;
        // Each buff with a name takes two lines: the name at the rect, its countdown 40 right and
        // 20 down, and the next buff 40 below the first.
        Rect buffRectA = CUICommon.NearScreen(new Rect(20, 100, 100, 20));
        foreach (InfluenceUnit unit in m_PC.vInfluenceManager)
        {
            string buffName = unit.GetBuffString();
            if (buffName != string.Empty)
            {
                CUICommon.DrawLabel(buffRectA, buffName, "BuffText");
                buffRectA.x += 40; buffRectA.y += 20;
                CUICommon.DrawLabel(buffRectA, unit.GetCountDownTimeString(), "BuffText");
                displayBuffCount++;
                buffRectA.x -= 40; buffRectA.y += 20;
            }
        }

        // Draw current wave number (left top)		
        CUICommon.DrawLabel(currentWaveNumRect, currentWaveNum, "currentWaveText");

        rewardText.OnGUI();

        // DRAW COMBO... 
        if (comboVisible)
        {
            // Digits appear only once the background reaches its last frame.
            GUI.DrawTexture(comboBackgroundRect, comboBackgroundTexture[curComboBGIndex]);
            if (curComboBGIndex == comboBackgroundTexture.Length - 1)
            {
                int cNum = curCombo;
                GUI.DrawTexture(comboTextRect, comboTextTexture);
                // Digits are drawn from the ones place up, one per rect, stopping after the
                // highest nonzero digit. For example, 1234 fills rects 0..3 with 4, 3, 2 and 1,
                // and 0 draws a single 0.
                for (int i = 0; i != comboNumberRect.Length; i++)
                {
                    GUI.DrawTexture(comboNumberRect[i], comboNumberTexture[cNum % 10]);
                    cNum /= 10;
                    if (cNum == 0)
                        break;
                }
            }
        }


        // Draw shop button
        if (GUI.Button(shopBtnRect, string.Empty, "ShopBtn"))
        {
            // The shop button reacts here on both layouts; other touch buttons are answered by
            // CheckButton in UpdateInput.
            OnShopBtnClick();
        }
        // PC mode adds an Escape hint and a question-mark toggle under the shop button, draws the
        // toast, then uses the bottom bar layout and returns.
        if (CommonData.pcMode)
        {
            DrawInputHint(shopBtnRect, KeyCode.Escape, 0.6f, new Vector2(-20, -30));

            Rect rect = new Rect(shopBtnRect);
            rect.y = shopBtnRect.yMax;

            // Yellow while hints are on, white while off, and dimmed to 80% when the pointer is
            // not over the toggle.
            Color c = inputHint ? Color.yellow : Color.white;
            if (!rect.Contains(GUIUtility.ScreenToGUIPoint(MGameInput.PositionFromLeftTop)))
                c *= 0.8f;

            // Multiplying the color also scaled alpha, so alpha is restored to fully opaque.
            c.a = 1;
            GUI.color = c;
            // The flip is deferred to frame end, so the rest of this GUI pass draws with the value
            // it started with.
            if (GUI.Button(rect, questionMark))
                CDaemon.CallOnFrameEnd(() => { inputHint = !inputHint; });
            GUI.color = Color.white;

            if (AchievementToast != null)
                AchievementToast.GUIDraw();

            OnGUI_PcMode();
            return;
        }

        // Touch layout: item buttons first, then the board, then the round buttons over it.
        healthItemBtn.OnGUI();
        skillItemBtn.OnGUI();
        knightItemBtn.OnGUI();

        GUI.DrawTexture(bBtnBoardRect, bBtnBoardTexture);

        // Auto Fight Button
        if (m_PC.LV >= 7)
        {
            // Auto fighting unlocks at level 7. While it is off the ring stays at frame 0 and gets
            // a flower; while it is on, the ring cycles through the gold frames without one.
            int index = 0;
            if (MainCtrl.autoFighting == false)
            {
                autoFightButtonEffectTimer = 0.0f;
            }
            else
            {
                autoFightButtonEffectTimer += Time.deltaTime * 5.0f;
                // The modulo wraps the growing timer around the frame count.
                index = ((int)autoFightButtonEffectTimer) % goldLightBtnTexture.Length;
            }

            OnGUI_Border(autoFightingBtnRect, index, !MainCtrl.autoFighting);

            // Mode 2 uses the second icon pair (slots 2 and 3); any other mode uses slots 0 and 1,
            // with the color icon shown only while fighting.
            if (MainCtrl.autoFightingMode == 2)
            {
                if (MainCtrl.autoFighting)
                    GUI.DrawTexture(autoFightingIconRect, autoFightingIconTexture[3]);
                else
                    GUI.DrawTexture(autoFightingIconRect, autoFightingIconTexture[2]);
            }
            else
            {
                if (MainCtrl.autoFighting)
                    GUI.DrawTexture(autoFightingIconRect, autoFightingIconTexture[1]);
                else
                    GUI.DrawTexture(autoFightingIconRect, autoFightingIconTexture[0]);
            }

            // On the touch layout the action for this button and those below is dispatched from
            // UpdateInput through CheckButton.
            if (GUI.Button(autoFightingBtnRect, string.Empty, GUIStyle.none))
            {

            }

            if (MainCtrl.autoFighting == true)
                GUI.color = Color.yellow;
            else
                GUI.color = Color.gray;

            if (MainCtrl.autoFightingMode == 1)
            {
                CUICommon.DrawLabel(autoFightingTextRect, "1X", "currentWaveText");
            }
            else if (MainCtrl.autoFightingMode == 2)
            {
                CUICommon.DrawLabel(autoFightingTextRect, "2X", "currentWaveText");
            }

            GUI.color = defGUIColor;
        }

        // Skill Button
        if (!bSkillBtnPromptMode)
        {
            // The skill lights up when it can be used: in knight mode once the gauge reaches the
            // super-skill cost, in any mode when the gauge is full.
            if ((m_PC.IsKnightMode && m_PC.AngerGauge >= m_PC.AngerGaugeSuperSkillCost) || (m_PC.AngerGauge == m_PC.AngerGaugeMax))
            {
                GUI.color = backlightBtnTexture.color;
                GUI.DrawTexture(skillBacklightRect, backlightBtnTexture.texture);
                GUI.color = defGUIColor;
                GUI.DrawTexture(skillBtnRect, bBtnBGTexture);
                GUI.DrawTexture(skillIconRect, skillIconTexture[1]);
            }
            else
            {
                GUI.DrawTexture(skillBtnRect, bBtnBGTexture);
                GUI.DrawTexture(skillIconRect, skillIconTexture[0]);
            }

            if (GUI.Button(skillBtnRect, string.Empty, "skillBtn"))
            {

            }

            // A full gauge shows the gold ring; otherwise an orange ring shows the filled tenths.
            if (m_PC.AngerGauge == m_PC.AngerGaugeMax)
            {
                GUI.DrawTexture(skillGaugeRect, goldLightBtnTexture[10]);
            }
            else
            {
                // Integer tenths of the gauge. For example, gauge 37 of 100 gives 370 / 100 = 3,
                // so ring 3 is used.
                int angergauge = (m_PC.AngerGauge * 10) / m_PC.AngerGaugeMax;
                GUI.DrawTexture(skillGaugeRect, orangeLightBtnTexture[angergauge]);
            }
        }
        else
        {
            GUI.DrawTexture(skillBtnRect, bBtnBGTexture);
        }

        // Knight switch Button
        if (!bKnightBtnPromptMode)
        {
            // The knight button glows while its gauge is full or while knight mode is active.
            if (m_PC.KnightGauge == m_PC.KnightGaugeMax || m_PC.IsKnightMode)
            {
                GUI.color = backlightBtnTexture.color;
                GUI.DrawTexture(knightBacklightRect, backlightBtnTexture.texture);
                GUI.color = defGUIColor;
                GUI.DrawTexture(knightBtnRect, bBtnBGTexture);
                GUI.DrawTexture(knightIconRect, knightIconTexture[1]);
            }
            else
            {
                GUI.DrawTexture(knightBtnRect, bBtnBGTexture);
                GUI.DrawTexture(knightIconRect, knightIconTexture[0]);
            }

            if (GUI.Button(knightBtnRect, string.Empty, "skillBtn"))
            {

            }

            if (m_PC.KnightGauge == m_PC.KnightGaugeMax)
            {
                GUI.DrawTexture(knightGaugeRect, goldLightBtnTexture[10]);
            }
            else
            {
                // The partial gauge is green in single mode and gold otherwise, again by integer
                // tenths.
                if (m_PC.IsSingleMode)
                {
                    int angergauge = (m_PC.KnightGauge * 10) / m_PC.KnightGaugeMax;
                    GUI.DrawTexture(knightGaugeRect, greenLightBtnTexture[angergauge]);
                }
                else
                {
                    int angergauge = (m_PC.KnightGauge * 10) / m_PC.KnightGaugeMax;
                    GUI.DrawTexture(knightGaugeRect, goldLightBtnTexture[angergauge]);
                }
            }
        }
        else
        {
            GUI.DrawTexture(knightBtnRect, bBtnBGTexture);
        }

        // Evasive Button
        if (m_PC.LV >= 2)
        {
            // Dodge is available from level 2 and is ready once its cooldown counter reaches the
            // maximum.
            if (m_PC.DodgeCDCounter >= m_PC.DodgeCDMax)
            {
                GUI.color = defGUIColor;
                GUI.DrawTexture(dodgeBtnRect, bBtnBGTexture);
                GUI.DrawTexture(dodgeIconRect, dodgeIconTexture[1]);
            }
            else
            {
                GUI.DrawTexture(dodgeBtnRect, bBtnBGTexture);
                GUI.DrawTexture(dodgeIconRect, dodgeIconTexture[0]);
            }

            if (GUI.Button(dodgeBtnRect, string.Empty, "skillBtn"))
            {

            }

            if (m_PC.DodgeCDCounter >= m_PC.DodgeCDMax)
            {
                GUI.DrawTexture(dodgeGaugeRect, goldLightBtnTexture[0]);
            }
            else
            {
                // The ratio is clamped to 0..1 before scaling, so the ring index stays within
                // 0..10; a ratio of 0.5 picks ring 5.
                int angergauge = (int)(Mathf.Clamp01(m_PC.DodgeCDCounter / m_PC.DodgeCDMax) * 10);
                GUI.DrawTexture(dodgeGaugeRect, goldLightBtnTexture[angergauge]);

            }
        }

        // Attack Button
        if (GUI.Button(attackBtnRect, string.Empty, "AttackBtn"))
        {

        }

        // Implements joystick or pc.
        if (!bChangeBtnPromptMode)
        {
            {
                // The change button is not drawn while a connected gamepad is in use; its style
                // shows which weapon is current.
                if (!CommonData.UseJoystick || !CDaemon<CGamePadController>.Instance.IsJoystickConnect())
                {
                    string styleName = "ChangeBtn1";
                    if (m_PC.IsMainWeaponByCurrentWeapon() == false) { styleName = "ChangeBtn2"; }
                    if (GUI.Button(changeBtnRect, string.Empty, styleName))
                    {

                    }
                }
            }
        }

        // Re-enabled before the toast so the toast is never drawn disabled.
        GUI.enabled = true;

        if (AchievementToast != null)
            AchievementToast.GUIDraw();
    }


    /// <summary>
    /// PC layout: a bar 320 units high is reserved at the bottom of the screen. Change and
    /// auto-fight sit at its left edge; skill, knight and health are centered; attack and dodge sit
    /// at its right edge. A full-screen invisible button drawn last catches clicks no control took.
    /// </summary>
    void OnGUI_PcMode()
    {
        // Shrinks the current GUI matrix by 47/60 around the top-left corner; scale then reads the
        // combined x scale back from m00.
        GUIUtility.ScaleAroundPivot(Vector2.one * 47.0f / 60.0f, Vector2.zero);
        const float SCALE = 1;
        var scale = GUI.matrix.m00;
        var margin = 0;
        // Dividing by the scale turns 10 screen pixels and the screen size into the GUI units
        // drawn under this matrix.
        var borderSize = 10 / scale;
        var screenSize = new Vector2(Screen.width, Screen.height) / scale;

        // calc bottom bar
        GUILayout.BeginArea(new Rect(0, 0, screenSize.x, screenSize.y));
        // Flexible space above and on both sides pushes the reserved rect to the bottom center,
        // its width 4 borders narrower than the screen.
        GUILayout.FlexibleSpace();
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        GUILayoutUtility.GetRect(screenSize.x - borderSize * 4 * SCALE, 160 * 2 * SCALE);
        var bottomBarRect = GUILayoutUtility.GetLastRect();
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
        GUILayoutUtility.GetRect(0, margin);
        GUILayout.EndArea();

        // calc buttons
        bottomBarRect.x += 5;

        // Inside the group, coordinates are relative to the bar; buttons sit at y 180, so the
        // space above them leaves room for popped item buttons.
        GUI.BeginGroup(bottomBarRect);
        {
            var arect = new Rect(0, 180, 120, 120);
            // Gap that centers three 120-wide buttons with two borders between them. For example,
            // a bar 1000 wide with border 10 gives (1000 - 380) / 2 = 310.
            var sideOffset = (bottomBarRect.width - (arect.width * 3 + borderSize * 2)) * 0.5f;

            OnGUI_Border(arect, 0);
            if (!bChangeBtnPromptMode)
            {
                if (GUI.Button(arect, string.Empty, GUI.skin.GetStyle(m_PC.IsMainWeaponByCurrentWeapon() ? "ChangeBtn1" : "ChangeBtn2")))
                {
                    OnChangeBtnClick();
                }
                DrawInputHint(arect, KeyCode.Tab);
            }

            // Auto Fight Button
            arect.x += arect.width + borderSize;
            // Below level 7 only an empty border is drawn in the auto-fight slot.
            if (m_PC.LV < 7)
            {
                OnGUI_Border(arect, 0);
            }
            else
            {
                if (MainCtrl.autoFightingMode == 0)
                {
                    autoFightButtonEffectTimer = 0.0f;
                }

                // The timer advances only while fighting, and the flower shows only when the mode
                // is 0; the returned ring rect anchors the icon and the label.
                var border = OnGUI_Border(arect, !MainCtrl.autoFighting ? 0 : (int)(autoFightButtonEffectTimer += Time.deltaTime * 5.0f), MainCtrl.autoFightingMode == 0);
                {
                    // Icon choice: slot 1 for 1X on, slot 3 for 2X on, slot 2 for 2X off, and the
                    // gray slot 0 for every other case.
                    Texture2D icon = autoFightingIconTexture[0];
                    if (MainCtrl.autoFightingMode == 1 && MainCtrl.autoFighting)
                        icon = autoFightingIconTexture[1]; //1X on
                    else if (MainCtrl.autoFightingMode == 2 && MainCtrl.autoFighting)
                        icon = autoFightingIconTexture[3]; //2X on
                    else if (MainCtrl.autoFightingMode == 2 && !MainCtrl.autoFighting)
                        icon = autoFightingIconTexture[2]; //2X off

                    GUI.DrawTexture(new Rect(border.x + 27, border.y + 25, 66, 66), icon);
                }

                if (GUI.Button(arect, string.Empty, MainCtrl.autoFightingMode > 0 ? "SmallBtn" : "skillBtn"))
                {
                    OnAutoFightingBtnClick();
                }

                GUI.color = MainCtrl.autoFighting ? Color.yellow : Color.gray;
                if (MainCtrl.autoFightingMode > 0)
                {
                    CUICommon.DrawLabel(new Rect(border.x + 85, border.y + 79, 0, 0), MainCtrl.autoFightingMode + "X", "currentWaveText");
                }
                GUI.color = defGUIColor;

                DrawInputHint(arect, KeyCode.T);
            }

            // Skill Button                        
            arect.x = sideOffset;
            // The pop-up path is reset only during the Repaint event, so the other event passes do
            // not set it again.
            if (Event.current.type == EventType.Repaint)
            {
                skillItemBtn.SetMovePosition(new Vector2(arect.x + 10, arect.y), new Vector2(arect.x + 10, arect.y - 90));
            }
            skillItemBtn.OnGUI();

            // The arguments match the touch layout: the skill is lit in knight mode at the
            // super-skill cost or when full, and it is locked by its prompt flag.
            if (OnGUI_Button(arect, skillIconTexture, orangeLightBtnTexture, !bSkillBtnPromptMode, (m_PC.IsKnightMode && m_PC.AngerGauge >= m_PC.AngerGaugeSuperSkillCost) || m_PC.AngerGauge == m_PC.AngerGaugeMax, KeyCode.Alpha1, m_PC.AngerGauge, m_PC.AngerGaugeMax))
            {
                OnSkillBtnClick();
            }

            arect.x += arect.width + borderSize;
            if (Event.current.type == EventType.Repaint)
            {
                knightItemBtn.SetMovePosition(new Vector2(arect.x + 10, arect.y), new Vector2(arect.x + 10, arect.y - 90));
            }
            knightItemBtn.OnGUI();

            // The bar color follows the same single-mode rule as the touch layout.
            if (OnGUI_Button(arect, knightIconTexture, m_PC.IsSingleMode ? greenLightBtnTexture : goldLightBtnTexture, !bKnightBtnPromptMode, m_PC.KnightGauge == m_PC.KnightGaugeMax || m_PC.IsKnightMode, KeyCode.Alpha2, m_PC.KnightGauge, m_PC.KnightGaugeMax))
            {
                OnKnightBtnClick();
            }

            arect.x += arect.width + borderSize;

            OnGUI_Border(arect);

            // The health item button is drawn 1.5/1.175 times larger in this slot.
            healthItemBtn.SetPositionAndScale(arect.x, arect.y, 1.5f / 1.175f);
            healthItemBtn.OnGUI();
            DrawInputHint(arect, KeyCode.Alpha3);


            // From the health slot at sideOffset + 2(w + b), this jumps to 2*sideOffset + w + b.
            // The bar width is 2*sideOffset + 3w + 2b, so attack lands at width - 2w - b and dodge
            // flush with the right edge.
            arect.x += sideOffset - arect.width - borderSize;


            var buttonBorderRect = OnGUI_Border(arect);
            // The attack slot reuses the normal background of the skin's AttackBtn style as its
            // icon, inset 10 units from the ring.
            GUI.DrawTexture(new Rect(buttonBorderRect.x + 10, buttonBorderRect.y + 10, 100, 100), GUI.skin.GetStyle("AttackBtn").normal.background);
            if (GUI.Button(arect, string.Empty, "skillBtn"))
            {
                OnAttackBtnClick();
            }
            DrawInputHint(arect, KeyCode.Return);

            // DODGE Button
            arect.x += arect.width + borderSize;
            // Below level 2 the dodge slot is drawn disabled and has no button.
            GUI.enabled = m_PC.LV >= 2;
            var ddrect = OnGUI_Border(arect);
            if (m_PC.LV >= 2)
            {
                GUI.DrawTexture(new Rect(ddrect.x + 27, ddrect.y + 25, 66, 66), dodgeIconTexture[1]);

                if (GUI.Button(arect, string.Empty, "skillBtn"))
                {
                    OnDodgeBtnClick();
                }

                DrawInputHint(arect, KeyCode.Space);
            }
            GUI.enabled = true;
        }
        GUI.EndGroup();

        // Identity matrix so the full-screen button below covers Screen.width by Screen.height in
        // pixels.
        GUI.matrix = Matrix4x4.identity;

        // Right-button releases are marked used, so later controls in this pass do not see them.
        if (Event.current.type == EventType.MouseUp && Event.current.button == 1)
        {
            Event.current.Use();
        }

        // Drawn last, this invisible button only gets clicks the HUD buttons did not use; while
        // held, it marks the click as a scene click.
        if (GUILayout.RepeatButton(string.Empty, GUIStyle.none, GUILayout.Width(Screen.width), GUILayout.Height(Screen.height)))
        {
            clickOnScene = true;
        }
    }

    /// <summary>
    /// Draws the round button background, an optional flower badge in the lower right, and a gold
    /// ring frame. It returns the ring rect, which is the button rect moved by (-7, -5).
    /// </summary>
    Rect OnGUI_Border(Rect rect, int index = 0, bool flower = true)
    {
        GUI.DrawTexture(rect, bBtnBGTexture);
        if (flower)
        {
            GUI.DrawTexture(new Rect(rect.max.x - 46, rect.max.y - 49, 34, 34), flowerTexture);
        }
        rect.x -= 7; rect.y -= 5;
        // The modulo lets callers pass an ever-growing animation counter.
        GUI.DrawTexture(rect, goldLightBtnTexture[index % goldLightBtnTexture.Length]);
        return rect;
    }

    /// <summary>
    /// Draws a round gauge button and returns true when clicked. While enabled and active it adds
    /// the pulsing backlight and the color icon. The ring shows the gauge in tenths of the bar
    /// array, or gold frame 10 when full. While disabled it shows only an empty border and never
    /// reports a click.
    /// </summary>
    bool OnGUI_Button(Rect rect, Texture[] icon, Texture[] bar, bool enable, bool active, KeyCode key, int curValue = 0, int maxValue = 0)
    {
        bool r = false;

        if (enable)
        {
            if (active)
            {
                GUI.color = backlightBtnTexture.color;
                const int SIZE = -30;
                GUI.DrawTexture(new Rect(rect.x + SIZE, rect.y + SIZE, 170, 170), backlightBtnTexture.texture);
                GUI.color = defGUIColor;
            }

            GUI.DrawTexture(rect, bBtnBGTexture);
            GUI.DrawTexture(new Rect(rect.max.x - 46, rect.max.y - 49, 34, 34), flowerTexture);
            GUI.DrawTexture(new Rect(rect.x + 21, rect.y + 21, 66, 66), icon[active ? 1 : 0]);
            r = GUI.Button(rect, string.Empty, "skillBtn");
            Rect barRect = new Rect(rect.x - 7, rect.y - 5, rect.width, rect.height);
            // Full means equal and above zero, so the 0/0 defaults never count as full.
            if (curValue == maxValue && curValue > 0)
            {
                GUI.DrawTexture(barRect, goldLightBtnTexture[10]);
            }
            else if (bar != null)
            {
                // Integer tenths again. For example, 5 of 20 gives 50 / 20 = 2.
                GUI.DrawTexture(barRect, bar[(curValue * 10) / maxValue]);
            }

            DrawInputHint(rect, key);
        }
        else
        {
            GUI.DrawTexture(rect, bBtnBGTexture);
            GUI.DrawTexture(new Rect(rect.max.x - 46, rect.max.y - 49, 34, 34), flowerTexture);
            // The disabled state still shows the frame-0 ring so the slot keeps its shape.
            OnGUI_Border(rect, 0, true);
        }

        return r;
    }

    /// <summary>
    /// Draws the key's label texture at the rect's bottom-left corner plus an offset, by default
    /// (-10, -45), scaled to 0.75. It does nothing while hints are off.
    /// </summary>
    void DrawInputHint(Rect rect, KeyCode key, float scale = 0.75f, Vector2? offset = null)
    {
        if (!inputHint)
            return;

        offset = offset == null ? new Vector2(-10, -45) : offset.Value;
        // The key must be one loaded into keyTextures in Start, or the lookup throws.
        CUICommon.DrawTexture(keyTextures[key], new Vector2(rect.x, rect.yMax) + offset.Value, scale);
    }


    // Dispatch item button clicks by button id
    public void ItemButtonClick(int id)
    {
        // Ids match those passed to Init for each item button; any other id is ignored.
        switch (id)
        {
            case 1: // health button
                OnHealthItemBtnClick();
                break;
            case 2: // skill button
                OnSkillItemBtnClick();
                break;
            case 3: // knight button
                OnKnightItemBtnClick();
                break;
        }
    }

    // ##Function: _LoadSkillIcon
    // ##Parameter:
    // ##Algorithm ##Note
    // Modify the icon when the mode is changed

    void _LoadSkillIcon()
    {
        string iconpath;

        // In knight mode the icon is the knight skill; otherwise it is the current weapon's skill.
        // This is why a weapon change in single mode reloads it.
        if (m_PC.IsKnightMode)
            iconpath = m_PC.GetKnightSkillIcon();
        else
            iconpath = m_PC.GetCurrentWeaponSkill().m_sIcon;

        // The loaded texture is the ready icon; its grayscale clone becomes the not-ready one.
        skillIconTexture[1] = (Texture2D)Resources.Load(iconpath, typeof(Texture2D));

        skillIconTexture[0] = _CloneGrayscaleTexture(skillIconTexture[1]);
    }

    // ##Function: _LoadKnightIcon
    // ##Parameter:
    // ##Algorithm ##Note
    // Load the icon of the equipped mount
    void _LoadKnightIcon()
    {
        // When the equipped mount is not in the item table, the knight icons stay as they were.
        if (CommonData.m_pItemTable.m_mapEntry.ContainsKey(m_PC.GetEquipHorse()))
        {
            string iconpath = CommonData.m_pItemTable.m_mapEntry[m_PC.GetEquipHorse()].m_sIcon;
            knightIconTexture[1] = (Texture2D)Resources.Load(iconpath, typeof(Texture2D));

            knightIconTexture[0] = _CloneGrayscaleTexture(knightIconTexture[1]);
        }
    }

    // ##Function: _LoadDodgeIcon
    // ##Parameter:
    // ##Algorithm ##Note
    // Set the icons of Dodge and auto fighting
    void _LoadDodgeIcon()
    {
        // The serialized textures are cast to Texture2D for cloning; a non-2D texture would fail
        // this cast.
        dodgeIconTexture[1] = (Texture2D)dodgeTexture;

        dodgeIconTexture[0] = _CloneGrayscaleTexture(dodgeIconTexture[1]);

        // Slots 1 and 3 are the on states for 1X and 2X, and slots 0 and 2 their gray off states.
        autoFightingIconTexture[1] = (Texture2D)autoFightTexture[0];
        autoFightingIconTexture[0] = _CloneGrayscaleTexture(autoFightingIconTexture[1]);
        autoFightingIconTexture[3] = (Texture2D)autoFightTexture[1];
        autoFightingIconTexture[2] = _CloneGrayscaleTexture(autoFightingIconTexture[3]);
    }

    /// <summary>
    /// Returns a new RGBA32 texture with no mipmaps, the same size as the source, with every pixel
    /// replaced by its grayscale value and its alpha kept. The caller owns the result and must
    /// destroy it. Null in gives null out, and the source must be readable for GetPixels.
    /// </summary>
    Texture2D _CloneGrayscaleTexture(Texture2D tex)
    {
        if (!tex) return null;

        Texture2D texClone = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, false);
        Color[] src = tex.GetPixels();
        Color[] dest = texClone.GetPixels();
        for (int i = 0; i != src.Length; i++)
        {
            // Color.grayscale is a weighted luminance, so bright colors stay bright in the copy.
            float luminance = src[i].grayscale;
            dest[i] = new Color(luminance, luminance, luminance, src[i].a);
        }
        texClone.SetPixels(dest);
        // Apply uploads the edited pixels; without it the clone would draw blank.
        texClone.Apply();
        return texClone;
    }

    // Function: SetPromptMode
    // Parameter: 0 = Load hudprompt step from preference, N = Set hudprompt step as N
    // Algorithm: Enables buttons order by guide step
    // Note: Function called when stage was changed
    public void SetPromptMode(int step)
    {
        // hudprompt load or set
        if (step == 0)
        {
            // Step 0 reads the saved step, which itself defaults to 0; a nonzero step is saved for
            // later loads.
            step = MPlayerPrefab.GetInt("HudPromptStep", 0);
        }
        else
        {
            MPlayerPrefab.SetInt("HudPromptStep", step);
        }

        // Disable all button prompt
        bSkillBtnPromptMode = false;
        // All locks are cleared first, so a higher step unlocks buttons that a lower one locked.
        bKnightBtnPromptMode = false;
        bChangeBtnPromptMode = false;
        healthItemBtn.PromptMode = false;

        // Set button prompts order
        // step 01 ~ 04 = health button on
        // step 05 = knight button on... etc
        if (step <= 4)
            bKnightBtnPromptMode = true;

        // Each threshold locks one more button. Step 4 locks only knight; step 3 adds change; step
        // 2 or less (including 0) adds skill; step 5 and up locks none.
        if (step <= 3)
            bChangeBtnPromptMode = true;

        if (step <= 2)
            bSkillBtnPromptMode = true;
    }

    // Function: SetReward
    // Parameter: get_silver = Gettable silver from a wave, reward_rate = Current wave reward rate
    // Algorithm: Set display reward text by parameter values
    // Note: Function called when player got a silver, advanced to next wave, boss or treasure ui was showed
    public void SetReward(int get_silver, float reward_rate)
    {
        // Converts a multiplier to a percentage bonus. For example, 1.25 becomes 125 - 100 = 25,
        // and 1.0 becomes 0.
        float rate = reward_rate * 100 - 100;
        rewardText.SetReward(get_silver, (int)Mathf.RoundToInt(rate));
    }
    /// <summary>
    /// Silver and rate updates go straight to the reward text.
    /// </summary>
    public void AddSilver(int silver)
    {
        rewardText.AddSilver(silver);
    }
    public void SetRewardRate(float rate)
    {
        rewardText.SetRewardRate(rate);
    }

    // Function: SetWaveNumber
    // Parameter: onslaught = Playing onslaught, wave = Playing wave, is_arena = Arena is lockon?
    // Algorithm: Set display onslaught and wave from parameter variables
    // Note: Function called when advanced to next wave
    public void SetWaveNumber(int onslaught, int wave_number, bool is_arena)
    {
        // An asterisk after the onslaught number marks arena waves, for example "3* - 5" instead
        // of "3 - 5".
        if (is_arena)
        {
            currentWaveNum = onslaught + "* - " + wave_number;
        }
        else
        {
            currentWaveNum = onslaught + " - " + wave_number;
        }
    }

    // Function: PlayerSwitchMode
    // Parameter: None
    // Algorithm: Reload skill icon
    // Note: Function called when called when player switch the game mode
    public void PlayerSwitchMode()
    {
        // The skill icon depends on knight mode, so a mode switch must reload it.
        _LoadSkillIcon();
    }

    // Function: PlayerDead
    // Parameter: None
    // Algorithm: Open shop menu
    // Note: Function called when player was dead
    public void PlayerDead()
    {
        // Death opens the shop on part 3. CloseHUDShop exits the game if HP is still 0 when the
        // shop closes.
        _OpenShopMenu(3);
    }

    // Function: EquipHealthItem
    // Parameter: item_id = Equiped item id
    // Algorithm: Set health button item id
    // Note: Function called when buttons should update item id
    public void EquipHealthItem(int item_id)
    {
        // Sets both the id and the current count, because the equipped item may have changed.
        healthItemBtn.SetItem(item_id, m_PC.GetItemCount(item_id));
    }

    // Function: ChangeItemCount
    // Parameter: item_id = Changing item id
    // Algorithm: Set a item button item id
    // Note: Function called when a item count changed
    public void ChangeItemCount(int item_id)
    {
        // Unknown ids are ignored.
        if (!CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
        {
            return;
        }
        ItemTableEntry entry = CommonData.m_pItemTable.m_mapEntry[item_id];

        // Part id 0, 1 or 2 maps to the health, skill or knight button. The count is refreshed
        // only if that button shows this exact item.
        switch (entry.m_iPartID)
        {
            case 0:
                if (healthItemBtn.GetItemID() == entry.m_iID)
                {
                    healthItemBtn.SetItemNumber(m_PC.GetItemCount(entry.m_iID));
                }
                break;
            case 1:
                if (skillItemBtn.GetItemID() == entry.m_iID)
                {
                    skillItemBtn.SetItemNumber(m_PC.GetItemCount(entry.m_iID));
                }
                break;
            case 2:
                if (knightItemBtn.GetItemID() == entry.m_iID)
                {
                    knightItemBtn.SetItemNumber(m_PC.GetItemCount(entry.m_iID));
                }
                break;
        }

    }

    // Function: _OpenShopMenu
    // Parameter: part_id = Shop menu part id
    // Algorithm: Opens shop menu by the changed part id
    // Note: Private
    void _OpenShopMenu(int part_id)
    {
        // open ads
        if (CommonData.UseMADS)
        {
            // With ads enabled, an inline ad is shown alongside the shop.
            Debug.Log("Fighting_01=> Display Pause Inline");
            EUAdPlayer.ADZONE adzone = EUAdPlayer.ADZONE.ZONE_PAUSE_INLINE;
            EUAdPlayer.Instance.DisplayAdInline(adzone, 0, 0);
        }

        // The shop opens on the given part (0 general or health, 1 skill item, 2 knight item, 3
        // after death), and the player info panel opens with it.
        if (m_pShop)
        {
            m_pShop.SetActiveRecursively(true);
            m_pShop.GetComponent<HUDShopController>().OpenHUDShop(part_id, m_PC);
        }

        if (m_pPlayerInfol)
        {
            m_pPlayerInfol.SetActiveRecursively(true);
            m_pPlayerInfol.GetComponent<HUDPlayerInfo>().Open(m_PC);
        }

        // Frees assets that are no longer referenced once the menus are up.
        Resources.UnloadUnusedAssets();
    }

    void _CloseHUDPlayerInfo()
    {
        // Function: _CloseHUDPlayerInfo
        // Parameter: None
        // Algorithm: Close HUD Player Info
        // Note: Priavate
        if (m_pPlayerInfol)
        {
            // Deactivates the whole panel hierarchy.
            m_pPlayerInfol.SetActiveRecursively(false);
        }
    }

    void _CloseHUDShop()
    {
        // Ads opened with the shop close with it.
        if (CommonData.UseMADS)
        {
            Debug.Log("FIghting_01 => Close Ads");
            EUAdPlayer.Instance.CloseAds();
        }

        if (m_pShop)
        {
            // The shop controller gets its own close call before its object is deactivated.
            HUDShopController shop = m_pShop.GetComponent<HUDShopController>();
            if (shop)
            {
                shop.CloseHUDShop();
            }
            m_pShop.SetActiveRecursively(false);
        }
    }

    void CloseHUDShop()
    {
        // Function: CloseHUDShop
        // Parameter: None
        // Algorithm: Close HUD Player Info And Shop UI
        // Note: Priavate
        _CloseHUDShop();
        // Shop first, then player info, then the HUD state is restored: the HP bar is forced
        // visible and popped item buttons are retracted.
        _CloseHUDPlayerInfo();

        healthHPVisible = true;
        skillItemBtn.HideMoveButton();
        knightItemBtn.HideMoveButton();

        // If player not have item, equip best item
        if (!m_PC.HaveItem(m_PC.GetEquipHealthItem()))
        {
            // If the equipped health item ran out while shopping, the best owned one is equipped
            // and shown.
            m_PC.EquipItem(m_PC.GetHadBestHealthItem());
            EquipHealthItem(m_PC.GetEquipHealthItem());
        }

        // Closing the shop with 0 HP, as after PlayerDead, ends the game.
        if (m_PC.HP == 0)
            MainCtrl.ExitGame();
    }
    /// <summary>
    /// Same HUD reset as CloseHUDShop, but it closes player info before the shop and always exits
    /// the game.
    /// </summary>
    void ExitGameHUDShop()
    {
        healthHPVisible = true;
        skillItemBtn.HideMoveButton();
        knightItemBtn.HideMoveButton();
        _CloseHUDPlayerInfo();
        _CloseHUDShop();

        MainCtrl.ExitGame();
    }
    
    /// <summary>
    /// Hit-tests a point given from the top-left against the touch-layout rects. It returns a
    /// button code, or 0 while paused or when nothing is hit. UpdateInput maps the codes to
    /// handlers.
    /// </summary>
    public int CheckButton(float x, float y)
    {
        if (PauseCtrl.IsPauseGame || PauseCtrl.IsPauseInput)
            return 0;

        // The point is stored, then divided by the scale factors into the same units as the rects.
        touchPos.x = x;
        touchPos.y = y;

        if (!CUICommon.Is960x640 || !CUICommon.Is1136x640)
        {
            touchPos.x /= CUICommon.ScaleX;
            touchPos.y /= CUICommon.ScaleY;
        }

        // The first match wins where rects overlap. For example, the attack rect (board +127 to
        // +297) overlaps the skill button's bottom strip (board y +127 to +139), and a touch there
        // returns 1.
        if (attackBtnRect.Contains(touchPos))
        {
            return 1;
        }
        if (skillBtnRect.Contains(touchPos))
        {
            return 2;
        }
        if (knightBtnRect.Contains(touchPos))
        {
            return 3;
        }
        if (healthItemBtn.Position.Contains(touchPos))
        {
            return 4;
        }
        if (skillItemBtn.Position.Contains(touchPos))
        {
            return 5;
        }
        if (knightItemBtn.Position.Contains(touchPos))
        {
            return 6;
        }
        if (changeBtnRect.Contains(touchPos))
        {
            return 7;
        }
        if (shopBtnRect.Contains(touchPos))
        {
            return 8;
        }
        if (joystickRect.Contains(touchPos))
        {
            return 10;
        }
        if (autoFightingBtnRect.Contains(touchPos))
        {
            return 11;
        }
        if (dodgeBtnRect.Contains(touchPos))
        {
            return 12;
        }

        return 0;
    }

    /// <summary>
    /// Passes true to MainController.DoAutoFighting; the mode and on-off state are then read back
    /// from MainCtrl when drawing.
    /// </summary>
    public void OnAutoFightingBtnClick()
    {
        if (MainCtrl)
        {
            MainCtrl.DoAutoFighting(true);
        }
    }

    // Function: OnAttackBtnClick
    // Parameter: None
    // Algorithm: Player do attack
    // Note: Function called when attack button was clicked
    public void OnAttackBtnClick()
    {
        // Each action handler checks the controller first and does nothing without one.
        if (MainCtrl)
        {
            MainCtrl.DoAttack();
        }
    }

    // Function: OnSkillBtnClick
    // Parameter: None
    // Algorithm: Player do skill, but angry gauge is invalid show skill item button
    // Note: Function called when skill button was clicked
    public void OnSkillBtnClick()
    {
        // Locked by the guide step.
        if (bSkillBtnPromptMode)
        {
            return;
        }

        bool show_skill_item_btn = false;
        // The skill is not ready in single mode until the gauge is full, and in knight mode until
        // it reaches the super-skill cost. In that case the press toggles the skill item pop-up
        // instead.
        if (m_PC.IsSingleMode && m_PC.AngerGauge < m_PC.AngerGaugeMax || m_PC.IsKnightMode && m_PC.AngerGauge < m_PC.AngerGaugeSuperSkillCost)
        {
            show_skill_item_btn = true;
        }

        if (show_skill_item_btn)
        {
            if (skillItemBtn.Visible)
            {
                skillItemBtn.HideMoveButton();
            }
            else
            {
                skillItemBtn.Visible = true;
                skillItemBtn.PopMoveButton();
            }
        }
        else
        {
            // Ready: the skill runs through MainController.
            if (MainCtrl)
            {
                MainCtrl.DoSkill();
            }
        }
    }

    // DO KNIGHT SKILL
    // Function: OnKnightBtnClick
    // Parameter: None
    // Algorithm:
    // Note: Function called when knight button was clicked
    public void OnKnightBtnClick()
    {
        // Locked by the guide step, and only single mode acts. A press in knight mode does
        // nothing.
        if (bKnightBtnPromptMode)
            return;

        if (m_PC.IsSingleMode)
        {
            if (m_PC.KnightGauge == m_PC.KnightGaugeMax)
            {
                if (MainCtrl)
                {
                    MainCtrl.DoSwitch();
                }
                // A full gauge switches to knight mode and starts the 2-second timer that Update
                // counts down.
                knightBtnClickTimer = 2;
            }
            else
            {
                // Not full: the press toggles the knight item pop-up.
                if (knightItemBtn.Visible)
                {
                    knightItemBtn.HideMoveButton();
                }
                else
                {
                    knightItemBtn.Visible = true;
                    knightItemBtn.PopMoveButton();
                }
            }
        }
    }

    // DO EVADE SKILL
    // Function: OnDodgeBtnClick 
    // Parameter: None
    // Algorithm: Do evade skill
    // Note: Function called when evade button was clicked
    public void OnDodgeBtnClick()
    {
        if (MainCtrl)
        {
            MainCtrl.DoDodge();
        }
    }

    // Function: OnHealthItemBtnCick
    // Parameter: None
    // Algorithm: Use health item if item count greater than 0 else, open shop menu
    // Note: Function called when health button was clicked
    public void OnHealthItemBtnClick()
    {
        if (MainCtrl)
        {
            int item_count = m_PC.GetItemCount(m_PC.GetEquipHealthItem());
            // With none left, the shop opens on part 0 instead.
            if (item_count == 0)
            {
                _OpenShopMenu(0);
            }
            else
            {
                MainCtrl.DoUseHealthItem();
                // The equipped id is read again after use, and the button gets both id and count.
                int healthItemID = m_PC.GetEquipHealthItem();
                healthItemBtn.SetItem(healthItemID, m_PC.GetItemCount(healthItemID));
            }
        }
    }

    // Function: OnSkillItemBtnClick
    // Parameter: None
    // Algorithm: Use skill item if item count greater than 0 else, open shop menu
    // Note: Function called when skill item button was clicked
    public void OnSkillItemBtnClick()
    {
        if (MainCtrl)
        {
            // Same pattern as the health item: open the shop on part 1 when empty, otherwise use
            // the item, refresh the count and retract the pop-up.
            int item_count = m_PC.GetItemCount(m_PC.GetEquipAngryGaugeItem());
            if (item_count == 0)
            {
                _OpenShopMenu(1);
            }
            else
            {
                MainCtrl.DoUseSkillItem();
                skillItemBtn.SetItemNumber(m_PC.GetItemCount(m_PC.GetEquipAngryGaugeItem()));
                skillItemBtn.HideMoveButton();
            }
        }
    }

    // Function: OnKnightItemBtnClick
    // Parameter: None
    // Algorithm: Use knight item if item count greater than 0 else, open shop menu
    // Note: Function called when knight item button was clicked
    public void OnKnightItemBtnClick()
    {
        if (MainCtrl)
        {
            // Same pattern, with shop part 2 for the knight gauge item.
            int item_count = m_PC.GetItemCount(m_PC.GetEquipKnightGaugeItem());
            if (item_count == 0)
            {
                _OpenShopMenu(2);
            }
            else
            {
                MainCtrl.DoUseKnightItem();
                knightItemBtn.SetItemNumber(m_PC.GetItemCount(m_PC.GetEquipKnightGaugeItem()));
                knightItemBtn.HideMoveButton();
            }
        }
    }

    // Function: OnChangeBtnClick
    // Parameter: None
    // Algorithm: Change player weapon
    // Note: Function called when change button was clicked
    public void OnChangeBtnClick()
    {
        // Locked by the guide step.
        if (bChangeBtnPromptMode)
        {
            return;
        }

        MainCtrl.DoChangeWeapon();

        // In single mode the skill icon follows the weapon, so it is reloaded after the change.
        if (m_PC.IsSingleMode)
        {
            _LoadSkillIcon();
        }
    }

    // Function: OnShopBtnClick
    // Parameter:
    // Algorithm:
    // Note: Function called when shop button was clicked
    public void OnShopBtnClick()
    {
        // Without a shop object the button does nothing.
        if (!m_pShop)
            return;

        // Acts as a toggle: it closes through CloseHUDShop, which also handles death and
        // re-equipping, or opens on part 0.
        if (m_pShop.activeInHierarchy)
        {
            CloseHUDShop();
        }
        else
        {
            _OpenShopMenu(0);
        }
    }

    // Function: OnOptionBtnClick
    // Parameter:
    // Algorithm:
    // Note: Function called when option button was clicked
    public void OnOptionBtnClick()
    {
        // Function Cannot Support
    }

    void DoAttackLite()
    {
    }

	
	/// <summary>
	/// Caches behind MainCtrl and PauseCtrl; they are filled on first access.
	/// </summary>
	private MainController controlleMain;
	private PauseController controllerPause;
}
