using UnityEngine;

// Movement state of a monster, read by its animation script. NPCWalkAround moves the monster on
// the ground; nothing in the game makes a monster jump, so IsJumping stays false.
public class NPCController : MonoBehaviour {

	private bool jumping = false;

	public bool IsJumping() {
		return jumping;
	}
}
