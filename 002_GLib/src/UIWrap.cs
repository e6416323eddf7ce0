/*
 * Draws caller-supplied GUI through m_delDraw when visible and restores GUI.skin afterward so skin
 * changes do not leak. GetWindowUpdateFun lets a UIWindow run the same drawing, ignoring the
 * window ID.
 */
using UnityEngine;

public class UIWrap : UIBase
{
    public delegate void UIWrapFunction();

    public UIWrapFunction m_delDraw;

    protected override void UIUpdate()
    {
        if (!m_bVisible)
            return;

        if (m_delDraw != null)
        {
            GUISkin prevSkin = GUI.skin;
            m_delDraw();
            GUI.skin = prevSkin;
        }
    }

    //[Interface]
    public void UIWindowUpdate(int windowID)
    {
        UIUpdate();
    }

    public override GUI.WindowFunction GetWindowUpdateFun()
    {
        return UIWindowUpdate;
    }
    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

}
