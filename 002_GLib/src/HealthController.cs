/*
 * Draws a floating HP bar for characters that are not the player, and applies incoming damage to
 * the character's attributes. Damage lowers the value at index 4 of m_Attr, clamped at zero,
 * shrinks the bar to HP / MaxHP of its full width, and at zero sends OnDead and reports the death
 * to the MainController by character kind. OnKillOneself takes that value to zero directly with
 * the same notifications, reporting only a player death. OnGUI projects a point near the character
 * into GUI space each frame and draws the bar with its frame on top.
 */
using UnityEngine;

public class HealthController : MonoBehaviour
{
    public Texture hpBarTexture;
    public Texture hpBarBoardTexture;
    public Vector2 hpBarSize;
    public Vector2 hpBarOffset;

    Rect hpBarRect;
    Rect hpBarBoardRect;

    GameObject objMain;
    MainController controllerMain;
    private Camera cameraMain;
    CCharacterAttr charAttr;
    
    bool hpBarVisible = true;

    void Awake()
    {
        charAttr = GetComponent<CCharacterAttr>();
        objMain = GameObject.FindGameObjectWithTag("main_control");
        if (objMain)
            controllerMain = objMain.GetComponent<MainController>();

        GameObject mainCameraObj = GameObject.FindGameObjectWithTag("MainCamera");
        if(mainCameraObj)
            cameraMain = mainCameraObj.GetComponent<Camera>();
    }

	// Use this for initialization
	void Start ()
    {
        // Only non-player characters show a bar; the player's HP is reported to the controller
        // through MainPCApplyDamage instead.
        if (charAttr.IsPC)
        {
            hpBarVisible = false;
        }

        if (!charAttr.IsPC)
        {
            hpBarRect.width = hpBarSize.x;
            hpBarRect.height = hpBarSize.y;
            // The frame copies the full-size rectangle here and its width is never changed
            // afterwards, so it keeps the full width while the bar inside shrinks.
            hpBarBoardRect = hpBarRect;
        }
	}
	
    void OnGUI()
    {
        if (!HUDController.hideHud && hpBarVisible)
        {

            GUI.matrix = CUICommon.GUIMatrix;

            Vector3 hpBarPos = transform.position;

            // adjust hp bar position with monster's scale
            if (!charAttr.IsMonster)
            {
                // For characters that are not monsters, an animation component's anchor point,
                // when present, replaces the object's position as the bar's origin.
                if (GetComponent<SuperCharAnimation>() != null)
                    hpBarPos = GetComponent<SuperCharAnimation>().APControl.position;
            }

            // The bar is offset toward negative z by 0.45 world units times the monster size
            // scale, so larger monsters get a larger offset.
            hpBarPos += Vector3.back * 0.45f * charAttr.MonsterSizeScale;

            hpBarPos = CUICommon.WorldToGUIPoint(hpBarPos, cameraMain);

            // The frame is centered horizontally on the projected point; the bar shares its left
            // edge and so shrinks from the right.
            hpBarBoardRect.x = hpBarPos.x - hpBarBoardRect.width * 0.5f;
            hpBarBoardRect.y = hpBarPos.y;

            hpBarRect.x = hpBarBoardRect.x;
            hpBarRect.y = hpBarBoardRect.y;

            GUI.DrawTexture(hpBarRect, hpBarTexture);
            GUI.DrawTexture(hpBarBoardRect, hpBarBoardTexture);
        }
    }

    void OnHitWithEvent(AnimationEvent evt)
    {
        OnHit();
    }

    void OnHit()
    {
        // the health controller does not need to process this, it will only be called
        // by the animator so the actual event handle is in SuperCharAnimation.cs
    }

    void OnApplyDamage(int damage)
    {
        // A value already at zero returns early, so a dead character is not damaged again and
        // death is reported only once.
        if(charAttr == null || charAttr.m_Attr[4] == 0)
            return;

        charAttr.m_Attr[4] -= damage;
        if (charAttr.m_Attr[4] < 0)
            charAttr.m_Attr[4] = 0;

        // Bar width is the full size scaled by the HP ratio; e.g. size 80 with HP 30 of MaxHP 120
        // gives 20.
        hpBarRect.width = hpBarSize.x * charAttr.HP / charAttr.MaxHP;

        if (charAttr.IsPC && controllerMain)
            controllerMain.MainPCApplyDamage();

        if (charAttr.HP == 0)
        {
            SendMessage("OnDead");

            if (controllerMain)
            {
                // The branches are checked in order, so a character flagged both as monster and as
                // scene object is reported as a dead monster.
                if (charAttr.IsMonster)
                {

                    // we mark ourselves dead here to prevent attack input
                    gameObject.tag = "Untagged";

                    controllerMain.MonsterDead(charAttr.MonsterID);
                }
                else if(charAttr.IsSceneObj)
                {
                    controllerMain.SceneObjBroken(charAttr.MonsterID);
                }
                else if (charAttr.IsPC)
                {
                    controllerMain.PlayerDead();
                }
            }
        }
    }

    void OnKillOneself()
    {
        if (charAttr == null || charAttr.m_Attr[4] == 0)
            return;

        charAttr.m_Attr[4] = 0;

        // The bar is set to zero width directly, matching the zeroed value without computing the
        // ratio.
        hpBarRect.width = 0;

        if (charAttr.IsPC && controllerMain)
            controllerMain.MainPCApplyDamage();

        if (charAttr.HP == 0)
        {
            SendMessage("OnDead");

            if (controllerMain && charAttr.IsPC)
            {
                controllerMain.PlayerDead();
            }
        }
    }
}
