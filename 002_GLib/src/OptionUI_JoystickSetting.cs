/*
 * Draws a gamepad button-mapping panel with Unity's immediate-mode GUI and lets the player rebind
 * each action. ShowJoystickSetting switches the panel on or off. On opening it fills every label
 * from the controller's current bindings, and on closing it stops any pending capture. Clicking an
 * action's button stops earlier coroutines, refreshes the labels and starts a coroutine that polls
 * the controller until a button is pressed, then binds it with SetKey and shows its name. The
 * close button goes back through SendMessage to ShowJoystickSetting(false).
 */
using UnityEngine;
using System.Collections;

public class OptionUI_JoystickSetting : MonoBehaviour
{
	public Texture2D m_tJoystickBorder;
	public Texture2D m_tJoystickAtk;
	public Texture2D m_tJoystickKnight;
	public Texture2D m_tJoystickSkill;
	public Texture2D m_tJoystickRedPotion;
	public Texture2D m_tJoystickSkillPotion;
	public Texture2D m_tJoystickKnightPotion;
	public Texture2D m_tJoystickStart;
	public Texture2D m_tJoystickClose;

	public Rect m_rJoystickBorder; // 用來呈現目前 joystick 按鍵設定的面板位置
	public Rect m_rJoystickRedPotion; // 要改變紅藥設定的按鈕
	public Rect m_rJoystickSkillPotion; // 要改變技能藥水設定的按鈕
	public Rect m_rJoystickKnightPotion; // 要改變騎士藥水設定的按鈕
	public Rect m_rJoystickAtk; // 要改變攻擊設定的按鈕
	public Rect m_rJoystickSkill; // 要改變技能設定的按鈕
	public Rect m_rJoystickKnight; // 要改變騎士設定的按鈕
	public Rect m_rJoystickStart; // 要改變開始設定的按鈕
	public Rect m_rJoystickClose; // 關掉 joystick 設定視窗的按鈕
	public Rect m_rJoystickButtonOffset;

	/// <summary>
	/// Label shown for an action whose bound button has an empty name, and the value every label is
	/// reset to before a refresh.
	/// </summary>
	static private string  EmptyButtonName    = "Press a button";
	
	private bool m_bShowSetting = false; // 是否呈現設定面板
	private string m_sJoystickAtkName = EmptyButtonName; // 攻擊按鈕名稱
	private string m_sJoystickSkillName = EmptyButtonName; // 技能按鈕名稱
	private string m_sJoystickKnightName = EmptyButtonName; // 騎士按鈕名稱
	private string m_sJoystickRedPotionName = EmptyButtonName; // 紅藥按鈕名稱
	private string m_sJoystickSkillPotionName = EmptyButtonName; // 技能藥水按鈕名稱
	private string m_sJoystickKnightPotionName = EmptyButtonName; // 騎士藥水按鈕名稱
	private string m_sJoystickStartName = EmptyButtonName;
	private string m_sJoystickCloseName = EmptyButtonName;
	
	/// <summary>
	/// Horizontal shift, in GUI-matrix units, from an action's icon to its clickable button.
	/// </summary>
	private int offx = 100;
	/// <summary>
	/// Width of each action button; its height is fixed at 92 in _ShowIconAndButton.
	/// </summary>
	private int btnw = 320;
	
	/// <summary>
	/// Scratch name shared by UpdateJoystickName and the capture coroutine; each writes it just
	/// before copying it into a label.
	/// </summary>
	private string btnName = string.Empty;
	
	void Start()
	{
	}

	void Update()
	{
	}

    /// <summary>
    /// Draws the icon at r, then the button to its right. Rect is a struct, so changing r here
    /// leaves the caller's field untouched. Example: an icon at x=50 gives a button at x=150, 320
    /// wide and 92 high.
    /// </summary>
    void _ShowIconAndButton(Rect r, Texture2D tex, string name, CGamePadController.EKeyMap key)
    {
        GUI.DrawTexture(r, tex);
        r.x += offx ;
    	r.width= btnw;
    	r.height = 92f;
		
        if(GUI.Button(r, name))
        {
            // Stops any capture still waiting for another action, so only one rebind runs at a
            // time. The refresh that follows puts that action's label back to its bound name
            // instead of leaving the waiting text on it.
            StopAllCoroutines();
            UpdateJoystickName();
            StartCoroutine(_GetJoystickButtonDown(key));
        }
    }

	void OnGUI()
	{
		// The matrix and depth are set before the visibility check, so they apply even on frames
		// where nothing is drawn.
		GUI.matrix = CUICommon.GUIMatrix;
		// A lower GUI.depth draws on top of other OnGUI scripts, so this very negative value keeps
		// the panel above them.
		GUI.depth = -2147483640;
		
		if (!m_bShowSetting)
			return;

		GUI.DrawTexture(m_rJoystickBorder, m_tJoystickBorder);

		_ShowIconAndButton(m_rJoystickAtk, m_tJoystickAtk, m_sJoystickAtkName, 
			CGamePadController.EKeyMap.EBUTTON_ATK);
		_ShowIconAndButton(m_rJoystickSkill, m_tJoystickSkill, m_sJoystickSkillName, 
			CGamePadController.EKeyMap.EBUTTON_SKILL);
		_ShowIconAndButton(m_rJoystickKnight, m_tJoystickKnight, m_sJoystickKnightName, 
			CGamePadController.EKeyMap.EBUTTON_KNIGHT);
		_ShowIconAndButton(m_rJoystickStart, m_tJoystickStart, m_sJoystickStartName, 
			CGamePadController.EKeyMap.EBUTTON_START);
		_ShowIconAndButton(m_rJoystickRedPotion, m_tJoystickRedPotion, m_sJoystickRedPotionName, 
			CGamePadController.EKeyMap.EBUTTON_DRINK_REDPOTION); 
		_ShowIconAndButton(m_rJoystickSkillPotion, m_tJoystickSkillPotion, m_sJoystickSkillPotionName, 
			CGamePadController.EKeyMap.EBUTTON_DRINK_SKILLPOTION); 
		_ShowIconAndButton(m_rJoystickKnightPotion, m_tJoystickKnightPotion, m_sJoystickKnightPotionName, 
			CGamePadController.EKeyMap.EBUTTON_DRINK_KNIGHTPOTION); 
		
		// The close button has no text and is drawn over its texture, so only the image shows
		// while the whole rect stays clickable.
		GUI.DrawTexture(m_rJoystickClose, m_tJoystickClose);
		if (GUI.Button(m_rJoystickClose, string.Empty))
			SendMessage("ShowJoystickSetting", false);
	}
	
	/// <summary>
	/// Private and called by name through SendMessage. Opening reloads the labels so they show the
	/// current bindings, and closing cancels any capture that is still waiting.
	/// </summary>
	void ShowJoystickSetting(bool bShow)
	{
		m_bShowSetting = bShow;
		if (bShow)
			UpdateJoystickName();
		else
			StopAllCoroutines();
	}
	
	void UpdateJoystickName()
	{
		// Each label is reset first, so an action whose button name comes back empty shows the
		// placeholder rather than an older name.
		m_sJoystickAtkName = EmptyButtonName;
		m_sJoystickKnightName = EmptyButtonName;
		m_sJoystickSkillName = EmptyButtonName;
		m_sJoystickStartName = EmptyButtonName;
		m_sJoystickRedPotionName = EmptyButtonName;
		m_sJoystickKnightPotionName = EmptyButtonName;
		m_sJoystickSkillPotionName = EmptyButtonName;
		
		// The same lookup runs for each of the seven actions: read the bound button, ask for its
		// name, and keep the placeholder if the name is empty.
		var btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_ATK);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickAtkName = btnName;
		
		btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_KNIGHT);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickKnightName = btnName;
		
		btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_SKILL);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickSkillName = btnName;
		
		btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_START);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickStartName = btnName;
		
		btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_DRINK_REDPOTION);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickRedPotionName = btnName;
		
		btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_DRINK_KNIGHTPOTION);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickKnightPotionName = btnName;
		
		btn = CDaemon<CGamePadController>.Instance.GetKey(
			CGamePadController.EKeyMap.EBUTTON_DRINK_SKILLPOTION);
		btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
		if (btnName != string.Empty)
			m_sJoystickSkillPotionName = btnName;
	}
	
	/// <summary>
	/// Shows a waiting label on the chosen action, then polls until any gamepad button is pressed.
	/// It binds that button to the action and shows its name. There is no timeout; the loop ends on
	/// a press, or is stopped when another action is clicked or the panel closes.
	/// </summary>
	IEnumerator _GetJoystickButtonDown(CGamePadController.EKeyMap key)
	{
		Debug.Log("GetJoystickButtonDown"); 
		btnName = "Waiting press a button..."; 
		// Only the label of the action being rebound changes to the waiting text. The others keep
		// the names set by the refresh that ran just before this coroutine started.
		if (key == CGamePadController.EKeyMap.EBUTTON_ATK)
			m_sJoystickAtkName = btnName;
		if (key == CGamePadController.EKeyMap.EBUTTON_KNIGHT)
			m_sJoystickKnightName = btnName;
		if (key == CGamePadController.EKeyMap.EBUTTON_SKILL)
			m_sJoystickSkillName = btnName;
		if (key == CGamePadController.EKeyMap.EBUTTON_START)
			m_sJoystickStartName = btnName;
		if (key == CGamePadController.EKeyMap.EBUTTON_DRINK_REDPOTION)
			m_sJoystickRedPotionName = btnName;
		if (key == CGamePadController.EKeyMap.EBUTTON_DRINK_KNIGHTPOTION)
			m_sJoystickKnightPotionName = btnName;
		if (key == CGamePadController.EKeyMap.EBUTTON_DRINK_SKILLPOTION)
			m_sJoystickSkillPotionName = btnName;
		
		while (true)
		{
			// Checked once per resume. When nothing is pressed, the loop yields and looks again
			// after about 0.01 seconds.
			if (CDaemon<CGamePadController>.Instance.IsKeyPress()) 
			{
				Debug.Log("key press");  
				
				// The button is read right after the press is detected and is stored for this
				// action before its name is shown.
				CGamePadController.Button btn = 
					CDaemon<CGamePadController>.Instance.GetLastPressedKey();
				CDaemon<CGamePadController>.Instance.SetKey(key, btn);
				
				// Unlike UpdateJoystickName, this copies the name even when it is empty, with no
				// fallback to the placeholder.
				btnName = CDaemon<CGamePadController>.Instance.GetButtonName(btn);
				if (key == CGamePadController.EKeyMap.EBUTTON_ATK)
					m_sJoystickAtkName = btnName;
				if (key == CGamePadController.EKeyMap.EBUTTON_KNIGHT)
					m_sJoystickKnightName = btnName;
				if (key == CGamePadController.EKeyMap.EBUTTON_SKILL)
					m_sJoystickSkillName = btnName;
				if (key == CGamePadController.EKeyMap.EBUTTON_START)
					m_sJoystickStartName = btnName;
				if (key == CGamePadController.EKeyMap.EBUTTON_DRINK_REDPOTION)
					m_sJoystickRedPotionName = btnName;
				if (key == CGamePadController.EKeyMap.EBUTTON_DRINK_KNIGHTPOTION)
					m_sJoystickKnightPotionName = btnName;
				if (key == CGamePadController.EKeyMap.EBUTTON_DRINK_SKILLPOTION)
					m_sJoystickSkillPotionName = btnName;
				// Leaves the loop, so each click captures exactly one press and then the coroutine
				// ends.
				break;
			}
			
			yield return new WaitForSeconds(0.01f);
		}
		
		Debug.Log("Joystick setup finish");
	}
}
