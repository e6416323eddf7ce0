using UnityEngine;

public class NPC007Controller : MonoBehaviour
{
}
