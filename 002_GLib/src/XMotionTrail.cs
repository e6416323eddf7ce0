using UnityEngine;

public class XMotionTrail : MonoBehaviour
{
}
