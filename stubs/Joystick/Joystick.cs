// Stand-in for the engine's mobile standard-asset Joystick script.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    public Vector2 position;
    public int tapCount;
    bool m_bFinger;

    public bool IsFingerDown() { return m_bFinger; }

    // The touch zone is the GUITexture's rect on screen (origin bottom-left, as the input is).
    Rect ScreenRect()
    {
        GUITexture gui = GetComponent<GUITexture>();
        Rect r = gui != null ? gui.pixelInset : new Rect(0, 0, 0, 0);
        r.x += transform.position.x * Screen.width;
        r.y += transform.position.y * Screen.height;
        return r;
    }

    void Update()
    {
        Vector2 mouse = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        Rect r = ScreenRect();
        // A finger that went down inside the zone is followed until it lifts.
        if (Input.GetMouseButtonDown(0) && r.width > 0 && r.height > 0 && r.Contains(mouse)) m_bFinger = true;
        if (!Input.GetMouseButton(0)) m_bFinger = false;
        if (!m_bFinger) { Release(); return; }
        tapCount = 1;
        position.x = Mathf.Clamp((mouse.x - (r.x + r.width * 0.5f)) / (r.width * 0.5f), -1f, 1f);
        position.y = Mathf.Clamp((mouse.y - (r.y + r.height * 0.5f)) / (r.height * 0.5f), -1f, 1f);
    }

    void Release()
    {
        position = Vector2.zero;
        tapCount = 0;
    }

    void OnDisable()
    {
        m_bFinger = false;
        Release();
    }
}
