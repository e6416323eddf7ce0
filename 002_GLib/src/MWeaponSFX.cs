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
		// Any earlier trail is destroyed first, so repeated Attach calls leave one instance.
		if(objDragAtk)
			GameObject.DestroyObject(objDragAtk);

		bMixed = is_knight;

		string tagTrailDummy = "trail_dummy";
		if(bMixed)
			tagTrailDummy = "mixed_trail_dummy";
		// Searches the whole scene for a tagged object, not just children. With no match, nothing
		// is attached.
		GameObject objTrailDummy = GameObject.FindGameObjectWithTag(tagTrailDummy);
		if(objTrailDummy)
		{
			objDragAtk = (GameObject)Instantiate(dragAtkPrefab);
			if(objDragAtk)
			{
				objDragAtk.transform.parent = objTrailDummy.transform;
			}
		}
	}
}
