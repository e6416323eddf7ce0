using UnityEngine;

public class NPCController : MonoBehaviour
{
}
