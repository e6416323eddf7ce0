// Stand-in for the engine's mobile standard-asset Joystick script.
using UnityEngine;

public class Joystick : MonoBehaviour
{
}
