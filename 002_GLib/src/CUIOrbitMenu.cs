using UnityEngine;

public class CUIOrbitMenu : MonoBehaviour
{
}
