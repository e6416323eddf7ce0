using UnityEngine;
using System.Collections.Generic;

// The weapon's motion trail. While m_turnOn is set, each LateUpdate records a section from this
// object's position to its tip and drops sections older than m_fLifeTime; the sections are
// smoothed with Catmull-Rom into a strip mesh that fades with age. Turning it off clears the trail.
public class XMotionTrail : MonoBehaviour
{
    public bool m_turnOn = false;
    public Vector3 m_vTip = new Vector3(0f, 0f, 1f);
    public float m_fLifeTime = 0.3f;
    public int m_iSubdivision = 4;
    public Color m_Color = Color.white;

    List<XTrailSection> m_vSections = new List<XTrailSection>();
    XTrailMesh m_Mesh = new XTrailMesh();

    void LateUpdate()
    {
        if (!m_turnOn)
        {
            if (m_vSections.Count > 0)
            {
                m_vSections.Clear();
                _BuildMesh();
            }
            return;
        }

        XTrailSection section = new XTrailSection();
        section.pointS = transform.position;
        section.pointE = transform.TransformPoint(m_vTip);
        section.time = Time.time;
        m_vSections.Add(section);

        while (m_vSections.Count > 0 && Time.time - m_vSections[0].time > m_fLifeTime)
        {
            m_vSections.RemoveAt(0);
        }
        _BuildMesh();
    }

    // Two vertices per smoothed section, oldest first; alpha runs from 0 at the tail to 1 at the
    // newest section, and two triangles join each pair of sections.
    void _BuildMesh()
    {
        List<XTrailSection> points = new List<XTrailSection>();
        int n = m_vSections.Count;
        for (int i = 0; i + 1 < n; ++i)
        {
            XTrailSection p0 = m_vSections[Mathf.Max(i - 1, 0)];
            XTrailSection p3 = m_vSections[Mathf.Min(i + 2, n - 1)];
            for (int j = 0; j < m_iSubdivision; ++j)
            {
                points.Add(XTrailSection.Catmull_Rom(p0, m_vSections[i], m_vSections[i + 1], p3, (float)j / m_iSubdivision));
            }
        }
        if (n > 0)
        {
            points.Add(m_vSections[n - 1]);
        }

        int count = (points.Count >= 2) ? points.Count : 0;
        m_Mesh.vertices = new Vector3[count * 2];
        m_Mesh.colors = new Color[count * 2];
        m_Mesh.uv = new Vector2[count * 2];
        m_Mesh.triangles = new int[Mathf.Max(count - 1, 0) * 6];
        for (int i = 0; i < count; ++i)
        {
            float u = (count > 1) ? (float)i / (count - 1) : 0f;
            Color c = m_Color;
            c.a *= u;
            m_Mesh.vertices[i * 2] = points[i].pointS;
            m_Mesh.vertices[i * 2 + 1] = points[i].pointE;
            m_Mesh.colors[i * 2] = m_Mesh.colors[i * 2 + 1] = c;
            m_Mesh.uv[i * 2] = new Vector2(u, 0f);
            m_Mesh.uv[i * 2 + 1] = new Vector2(u, 1f);
            if (i + 1 < count)
            {
                int t = i * 6, v = i * 2;
                m_Mesh.triangles[t] = v;
                m_Mesh.triangles[t + 1] = v + 1;
                m_Mesh.triangles[t + 2] = v + 2;
                m_Mesh.triangles[t + 3] = v + 2;
                m_Mesh.triangles[t + 4] = v + 1;
                m_Mesh.triangles[t + 5] = v + 3;
            }
        }
    }
}
