/*
 * Parents this object under a named descendant of Target and sets its pose there. AttackOn gives a
 * target to the AttachBonePosition on a source object and calls Attach. Attach finds the bone with
 * _FindBone, parents to it, places the object, and can unparent it again so that only the placed
 * pose remains.
 */
using UnityEngine;


public class AttachBonePosition : MonoBehaviour
{	
    public GameObject	Target;
    public string		BoneName;		
    public Vector3 		Offset = new Vector3(0.0f, 0.0f, 0.0f);
    public Quaternion	Rotation;
    public bool			LocalSpace = false;
    public bool			WorldSpace = true;
    public bool			DetachAfterCreate = false;
    private Transform 	Bone = null;

    public static void	AttackOn(GameObject targetObj, GameObject srcObj)
    {
        if (targetObj == null || srcObj == null)
            return;

        AttachBonePosition abp = srcObj.GetComponent<AttachBonePosition>();

        if (abp == null)
            return;

        abp.Target = targetObj;
        abp.Attach();
    }

    void OnDestroy()
    {
        MRelease.ClearAllObjectPoint(this);
    }

    public void	Attach()
    {
        // An object that already has a parent is left alone, so a second Attach call does nothing.
        if (Target == null || transform.parent)
            return;
        Bone = _FindBone();
        if (Bone)
        {	
            transform.parent = Bone;
            // LocalSpace wins when both flags are set. Under WorldSpace, forward is assigned last
            // and overrides the rotation set just before it.
            if	( LocalSpace )
            {
                transform.localPosition = Offset;
                transform.localRotation = Rotation;
            }
            else if (WorldSpace)
            {
                transform.localPosition = Offset;
                transform.rotation		= Rotation;
                transform.forward		= Target.transform.forward;
            }
            if (DetachAfterCreate)
                transform.parent = null;
        }
    }

    public void	ResetRotation()
    {
        transform.rotation = Rotation;
    }
    private Transform _FindBone()
    {
        // Target itself is searched too, and the first name match in hierarchy order wins. With no
        // match, the object stays unparented.
        Transform[]	bones = Target.GetComponentsInChildren<Transform>();
        foreach (Transform each in bones)
        {
            if (each.name == BoneName)
            {
                return each;
            }
        }
        return null;
    }

}
