using UnityEngine;

public class NPC006Controller : MonoBehaviour
{
}
