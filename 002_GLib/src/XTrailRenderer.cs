/*
 * Data types for a trail: XTrailSection is one start/end point pair with a time, and XTrailMesh
 * holds the mesh arrays.
 */
using UnityEngine;



class XTrailSection
{
    public Vector3 pointS;
    public Vector3 pointE;
    public float time;

    public static XTrailSection Catmull_Rom(XTrailSection p0, XTrailSection p1, XTrailSection p2, XTrailSection p3, float t)
    {
        XTrailSection section = new XTrailSection();
        float tt = t * t;
        float ttt = tt * t;
        // The weights reproduce p1 at t = 0 (c3 = 2, others 0, then halved) and p2 at t = 1 (c2 =
        // 2), so the curve passes through the middle two sections.
        float c0 = -ttt + 2 * tt - t;
        float c3 = 3 * ttt - 5 * tt + 2;
        float c2 = -3 * ttt + 4 * tt + t;
        float c1 = ttt - tt;

        //Catmull-Rom spline interpolation
        section.pointS = (c0 * p0.pointS + c3 * p1.pointS + c2 * p2.pointS + c1 * p3.pointS) * 0.5f;
        section.pointE = (c0 * p0.pointE + c3 * p1.pointE + c2 * p2.pointE + c1 * p3.pointE) * 0.5f;
        section.time = (c0 * p0.time + c3 * p1.time + c2 * p2.time + c1 * p3.time) * 0.5f;

        return section;
    }
}

class XTrailMesh
{
    public Vector3[] vertices;
    public Color[] colors;
    public Vector2[] uv;
    public int[] triangles;
}
