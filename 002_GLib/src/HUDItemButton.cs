/*
 * Draws one HUD item slot (background, item icon and count) with Unity's immediate-mode GUI, and
 * reports clicks to its HUDController by button ID. Init must run first, because sizing and
 * drawing read the background texture it stores. Position setters lay out the icon and count rects
 * relative to the button origin. PopMoveButton slides the button to PopPos, Update holds it there
 * for two seconds, then HideMoveButton slides it back to HidePos, where it becomes invisible.
 */
using UnityEngine;

class HUDItemButton
{
    bool bVisible = true;
    float scale = 1.0f;
    public float PositionX
    {
        get
        {
            return BtnRect.x;
        }
    }
    public float PositionY
    {
        get
        {
            return BtnRect.y;
        }
    }

    public bool Visible
    {
        get
        {
            return bVisible;
        }
        set
        {
            bVisible = value;
        }
    }

    public bool PromptMode
    {
        get
        {
            return bPromptMode;
        }
        set
        {
            bPromptMode = value;
        }
    }

public
    HUDItemButton()
    {
    }

    public void Release()
    {
        BGTexture = null;
        IconTexture = null;
    }

    /// <summary>
    /// The count starts at 0, and the icon keeps a fixed 53x53 size until SetPositionAndScale
    /// rescales it.
    /// </summary>
    public void Init(HUDController hud, int button_id, int item_id, Texture background)
    {
        parent = hud;
        ButtonID = button_id;
        BGTexture = background;

        SetItem(item_id, 0);

        BtnRect.width = BGTexture.width;
        BtnRect.height = BGTexture.height;

        IconRect.width = 53f;
        IconRect.height = 53f;
    }

    /// <summary>
    /// Icon and count use unscaled offsets from the button: with the button at (100, 200), the icon
    /// lands at (115, 216) and the count at (170, 259).
    /// </summary>
    public void SetPosition(float x, float y)
    {
        BtnRect.x = x;
        BtnRect.y = y;

        IconRect.x = BtnRect.x + 15f;
        IconRect.y = BtnRect.y + 16f;

        NumRect.x = BtnRect.x + 70f;
        NumRect.y = BtnRect.y + 59f;
    }

    /// <summary>
    /// Multiplies every size and offset by scale and keeps scale for the count text in OnGUI; it
    /// also cancels any slide and shows the button.
    /// </summary>
    public void SetPositionAndScale(float x, float y, float scale)
    {
        this.scale = scale;
        BtnRect.width = BGTexture.width * scale;
        BtnRect.height = BGTexture.height * scale;

        IconRect.width = 53f * scale;
        IconRect.height = 53f * scale;

        BtnRect.x = x;
        BtnRect.y = y;

        IconRect.x = BtnRect.x + 15f * scale;
        IconRect.y = BtnRect.y + 16f * scale;

        NumRect.x = BtnRect.x + 70f * scale;
        NumRect.y = BtnRect.y + 59f * scale;

        bVisible = true;
        bMoving = false;

    }

    public Rect Position
    {
        get
        {
            return BtnRect;
        }
    }

    public void SetMovePosition(Vector2 hide_pos, Vector2 pop_pos)
    {
        // Only jumps when the hide target changed, so repeating the same targets leaves a running
        // slide alone.
        if (HidePos != hide_pos)
            SetPosition(hide_pos.x, hide_pos.y);
        
        HidePos = hide_pos;
        PopPos = pop_pos;
    }

    public void Update()
    {
        if (!bVisible)
            return;
        if (bMoving)
        {
            _MovingProcess();
            return;
        }
        else
        {
            // The two-second countdown runs only while settled at PopPos; going below zero starts
            // the slide back.
            fVisibleTime -= Time.deltaTime;
            if (fVisibleTime < 0)
            {
                HideMoveButton();
            }
        }
    }

    void _MovingProcess()
    {
        // Each axis moves 800 units per second and is clamped at the target. At deltaTime 0.02 the
        // step is 16, so x going from 100 to 150 takes four frames, and the last step is clamped
        // from 164 to 150.
        float speed = Time.deltaTime * 800f;

        Vector2 dest_pos;
        if (bPopState)
            dest_pos = PopPos;
        else
            dest_pos = HidePos;

        if (BtnRect.x < dest_pos.x)
        {
            BtnRect.x += speed;
            if (BtnRect.x > dest_pos.x)
                BtnRect.x = dest_pos.x;
        }
        else if (BtnRect.x > dest_pos.x)
        {
            BtnRect.x -= speed;
            if (BtnRect.x < dest_pos.x)
                BtnRect.x = dest_pos.x;
        }

        if (BtnRect.y < dest_pos.y)
        {
            BtnRect.y += speed;
            if (BtnRect.y > dest_pos.y)
                BtnRect.y = dest_pos.y;
        }
        else if (BtnRect.y > dest_pos.y)
        {
            BtnRect.y -= speed;
            if (BtnRect.y < dest_pos.y)
                BtnRect.y = dest_pos.y;
        }

        SetPosition(BtnRect.x, BtnRect.y);
        // The exact comparison succeeds because both axes are clamped to the target values.
        if (BtnRect.x == dest_pos.x && BtnRect.y == dest_pos.y)
        {
            bMoving = false;
            if (bPopState)
                fVisibleTime = 2f;
            else
                bVisible = false;
        }
    }

    public void SetPromptMode(bool poompt_mode)
    {

    }

    public void PopMoveButton()
    {
        bVisible = true;
        bPopState = true;
        bMoving = true;
    }

    public void HideMoveButton()
    {
        bPopState = false;
        bMoving = true;
    }

    public void SetItem(int item_id, int number)
    {
        ItemID = item_id;
        if(CommonData.m_pItemTable.m_mapEntry.ContainsKey(item_id))
        {
            var icon_name = CommonData.m_pItemTable.m_mapEntry[item_id].m_sIcon;
            IconTexture = null;
            IconTexture = (Texture)Resources.Load(icon_name, typeof(Texture));
        }
        // Any case where no icon was loaded falls back to the resource named B0001.
        if (IconTexture == null)
            IconTexture = (Texture)Resources.Load("B0001", typeof(Texture));

        ItemNumber = number;
    }

    public int GetItemID()
    {
        return ItemID;
    }

    public void SetItemNumber(int number)
    {
        ItemNumber = number;
    }

    public void OnGUI()
    {
        if (!bVisible)
            return;

        GUI.DrawTexture(BtnRect, BGTexture);

        // Prompt mode draws only the background and skips the icon, clicks and count.
        if (bPromptMode)
            return;

        GUI.DrawTexture(IconRect, IconTexture);
        // An invisible button covers the slot. Clicks are ignored while sliding and are forwarded
        // only off mobile or in the editor.
        if (GUI.Button(BtnRect, "", "SmallBtn") && !bMoving)
        {
            if (!Application.isMobilePlatform || Application.isEditor )
                parent.ItemButtonClick(ButtonID);
        }

        GUIStyle pStyle = GUI.skin.FindStyle("ItemText");

        if (null != pStyle)
        {
            Vector2 textSize = pStyle.CalcSize(new GUIContent(ItemNumber.ToString())) * scale;
            // Centres the count on the point 70*scale right of the button: with scale 1 and text
            // 20 wide, x = BtnRect.x + 60.
            NumRect.x = BtnRect.x + 70f * scale - textSize.x * 0.5f;
        }

        GUI.Label(NumRect, string.Format("<size={0}><b>{1}</b></size>", 20f * scale, ItemNumber), "ItemText");
    }

    HUDController parent;   // 부모 HUD

    int ButtonID;           // 버튼 ID
    int ItemID;             // 아이템 ID
    int ItemNumber;         // 아이템 개수

    Texture BGTexture;      // 배경 텍스쳐
    Texture IconTexture;    // 아이콘 텍스쳐

    // Positioning Rect
    Rect BtnRect;           // 버튼 rect
    Rect IconRect;          // 아이콘 rect
    Rect NumRect;           // 개수 텍스트 rect

    // Moving Button Animation
    bool bMoving = false;
    bool bPopState = false;
    bool bPromptMode = false;

    float fVisibleTime;

    Vector2 HidePos;        // 숨을 때의 위치
    Vector2 PopPos;         // 새로 들어오는 위치
};
