using UnityEngine;

/// <summary>
/// Faces the target object, walks toward it, and attacks on a timer once close.
/// </summary>
class NPC006WalkAround : MonoBehaviour {
	GameObject objChar = null;
	public string targetStr = "knight_move"; // move target
	/// <summary>
	/// Compared against squared distance, so chasing stops about 0.41 units away (0.41 * 0.41 =
	/// 0.17).
	/// </summary>
	float fDistanceLimitSqr = 0.17f; // stop pursuit distance
	bool bMoving = false;
	float hitTimer = 0;
	float hitTimerMax = 2; // basic attack interval time
	float fCurrentSpeed = 0.3f; // move speed

	void Start() {
		transform.Rotate(0, Random.Range(0, 360), 0); // random facing on spawn

		objChar = GameObject.Find(targetStr);
		if(objChar) {
			transform.forward = (objChar.transform.position - transform.position); // look at target on spawn
		}
	}
	
	void FixedUpdate () {
		// Counts down each physics step. DoAttack fires only at zero or below, so attacks come at
		// most every 2 s.
		if (hitTimer > 0) hitTimer -= Time.deltaTime;

		NPC006Animation ani = GetComponent<NPC006Animation>();
		bMoving = false;
		
		// Turns and chases only while alive and while lastAtk holds no attack state.
		if(objChar && !ani.isDead && !ani.lastAtk) { // if not attcing target
			Vector3 vDir = (objChar.transform.position - transform.position); // pointing target
			if(vDir.sqrMagnitude > fDistanceLimitSqr)
				bMoving = true; // chase the target
			// Flattened so the monster turns only around the vertical axis; the range test above
			// still counts height.
			vDir.y = 0;
			transform.forward = vDir;
		}
		
		if(bMoving) {
			transform.position += transform.forward * (fCurrentSpeed * Time.deltaTime);
		} else {
			DoAttack();
		}
		// Removed once more than 10 units from the world origin.
		if (Vector3.Distance(Vector3.zero, transform.position) > 10.0f)
			Destroy(gameObject); // light weight, GC
	}
	
	public bool IsMoving() {
		return bMoving;
	}
	
	public void DoAttack() {
		if (hitTimer <= 0) {
			SendMessage("OnAttack", SendMessageOptions.DontRequireReceiver);
			
			hitTimer = hitTimerMax;
		}
	}

	void OnAttackFlush() {
		if(objChar) {
		}
	} 
}
