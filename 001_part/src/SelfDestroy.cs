/*
 * Destroys the game object after one delay, stops its particle emission after another, and then
 * removes this component.
 */
using UnityEngine;

[System.Serializable]
public partial class SelfDestroy : MonoBehaviour {
	public void Start () {
		//If has timeToDestroy then schedule destruction of the object
		if(timeToDestroy != 0) 
			Destroy(this.gameObject, timeToDestroy);
		if(timeToStopEmit != 0)
		    startTime = Time.time;	    
	 
	}

	public void Update () {
		if(timeToStopEmit == 0)
			Destroy(this);
	 	else if (((Time.time - startTime) > timeToStopEmit)) {
			this.gameObject.GetComponent<ParticleEmitter>().emit = false;
			// Setting this to zero makes the next Update remove this component, so emission is
			// switched off only once.
			timeToStopEmit = 0;
		}
				
	}
}
