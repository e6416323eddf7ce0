/*
 * Attaches one instance of dragAtkPrefab under a tagged trail dummy inside this weapon, and shows
 * or hides it on request.
 */
using UnityEngine;

public class MWeaponSFX : MonoBehaviour {
	public GameObject dragAtkPrefab;
	public bool bMixed;
	public bool bActive;
	private GameObject objDragAtk;

	// Use this for initialization
	public void Start () 
	{
		Attach(bMixed);
	}
	
	public void SetActive(bool active)
	{
		bActive = active;
		if(objDragAtk)
			objDragAtk.active = active;
	}

	public void Attach(bool is_knight)
	{
		// Reattaching destroys the previous instance first, so at most one exists.
		if(objDragAtk)
			GameObject.DestroyObject(objDragAtk);

		bMixed = is_knight;

		// Knight mode, stored in bMixed, looks for "mixed_trail_dummy" instead of "trail_dummy".
		string tagTrailDummy = "trail_dummy";
		if(bMixed)
			tagTrailDummy = "mixed_trail_dummy";
		// Searches this weapon's own hierarchy for a tagged object. With no match, nothing
		// is attached.
		GameObject objTrailDummy = FindChildWithTag(tagTrailDummy);
		if(objTrailDummy)
		{
			objDragAtk = (GameObject)Instantiate(dragAtkPrefab);
			if(objDragAtk)
			{
				objDragAtk.transform.parent = objTrailDummy.transform;
			}
		}
	}

	private GameObject FindChildWithTag(string tag)
	{
		// Includes inactive children and this object itself; the first match in hierarchy order
		// wins.
		foreach(Transform t in GetComponentsInChildren<Transform>(true))
		{
			if(t.CompareTag(tag))
				return t.gameObject;
		}
		return null;
	}
}
