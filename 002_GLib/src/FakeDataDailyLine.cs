using UnityEngine;

/// <summary>
/// Inspector-set completion flags for the five reward days; NewsPage copies them at Start.
/// </summary>
public class FakeDataDailyLine : MonoBehaviour
{
    public bool m_bIsCompleteDay1 = false;
    public bool m_bIsCompleteDay2 = false;
    public bool m_bIsCompleteDay3 = false;
    public bool m_bIsCompleteDay4 = false;
    public bool m_bIsCompleteDay5 = false;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
