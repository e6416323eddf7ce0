using UnityEngine;

/// <summary>
/// Inspector-set values for one friend bar; one child per bar under the FriendBar holder.
/// </summary>
public class FakeDataFriendBar : MonoBehaviour
{
    public string m_strName;
    public int m_ExpValue = 0;
    public int m_FriendshipValue = 0;
    public int m_LevelValue = 0;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
