/*
 * Pushes a player-controlled character back one unit along its facing direction whenever it enters
 * this object's trigger, and draws polylines in immediate-mode GUI by stamping small squares along
 * each segment. The collision component looks up the main controller once at Start by tag. The
 * drawing class lazily creates a one-pixel white texture, tints it through GUI.color, and restores
 * the previous colour and matrix afterwards.
 */
using UnityEngine;

/// <summary>
/// 碰撞管理器； 玩家角色进入碰撞区域时向后偏移
/// </summary>
class CollisionManager : MonoBehaviour
{
    GameObject objMain;
    MainController controlleMain;

    void Start()
    {
        objMain = GameObject.FindGameObjectWithTag("main_control");
        if(objMain) controlleMain = objMain.GetComponent<MainController>();
    }

    void OnTriggerEnter(Collider other)
    { 
        Debug.Log("OnTriggerEnter!!!");
        CCharacterAttr objAttr = other.gameObject.GetComponent<CCharacterAttr>();
        if(objAttr && objAttr.IsPC)
        {
            // Moves the character back exactly one world unit along its own forward vector, so one
            // facing +Z at z=5 ends at z=4; each new trigger entry pushes again.
            other.gameObject.transform.position -= other.gameObject.transform.forward * 1f;
        }
    }

}


[System.Serializable]
public class LineDrawingManager
{
    private Texture2D lineTex;

    private void DrawPoints(System.Array points, Color color, float width)
    {
        Matrix4x4 matrix = GUI.matrix;
        // Created once and reused; it is white so that GUI.color alone decides the drawn colour.
        if (!lineTex) { lineTex = new Texture2D(1, 1); lineTex.SetPixel(0, 0, Color.white); lineTex.Apply(); }
        Color savedColor = GUI.color;
        GUI.color = color;
        Vector2 v1 = new Vector2(0, 0);
        bool bv1 = true;
        foreach (Vector2 v2 in points)
        {
            // The first point only gets a square; every later point is joined to the one before
            // it.
            if (bv1)
            {
                v1 = v2;
                GUI.DrawTexture(new Rect(v2.x, v2.y, width, width), lineTex);
                bv1 = false;
            }
            else
            {
                Vector2 t = v2 - v1;
                int nCounter = 0;
                // Stamps a square every tenth of the width, e.g. width 10 steps 1 pixel; the step
                // cap follows the segment length and is 0 when width is 0.
                float fStep = width * 0.1f;
                int nMax = (fStep > 0) ? Mathf.CeilToInt(t.magnitude / fStep) : 0;
                // Each pass moves v1 one fStep toward v2 and recomputes what is left, stopping
                // once that is no longer than fStep; a 5-pixel segment at width 10 gives 4 stamps
                // plus the endpoint square.
                for (float j = fStep; (t.magnitude > j) && (nCounter < nMax); nCounter++)
                {
                    v1 += t * (j / t.magnitude);
                    t = v2 - v1;
                    GUI.DrawTexture(new Rect(v1.x, v1.y, width, width), lineTex);
                }
                v1 = v2;
                GUI.DrawTexture(new Rect(v2.x, v2.y, width, width), lineTex);
            }
        }
        GUI.matrix = matrix;
        GUI.color = savedColor;
    }
}
