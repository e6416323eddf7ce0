/*
 * Makes a frozen-pose copy of a skinned mesh on this GameObject and drives it with this object's
 * own child transforms. Init bakes the source renderer's current pose into a new mesh, matches
 * bones by name among this object's transforms, and builds bind poses from their current
 * placement. It then removes this helper component.
 */
using UnityEngine;

public class MeshCopy : MonoBehaviour
{
    public void Init(SkinnedMeshRenderer s)
    {
        SkinnedMeshRenderer x = gameObject.AddComponent<SkinnedMeshRenderer>();
        x.updateWhenOffscreen = true;
        x.sharedMesh = new Mesh();
        s.BakeMesh(x.sharedMesh);
       
        Transform[] transforms = GetComponentsInChildren<Transform>();
        System.Collections.Generic.List<Transform> boneList = new System.Collections.Generic.List<Transform>();
        // The first transform with a matching name is used, searched in GetComponentsInChildren
        // order, which includes this object itself.
        for (int i = 0; i < s.bones.Length; i++)
        {
            for (int j = 0; j < transforms.Length; j++)
            {
                if (transforms[j].name == s.bones[i].name)
                {
                    boneList.Add(transforms[j]);
                    break;
                }
            }
        }
       
        System.Collections.Generic.List<Matrix4x4> matrices = new System.Collections.Generic.List<Matrix4x4>();
        for (int i = 0; i < boneList.Count; i++)
        {
            matrices.Add(boneList[i].worldToLocalMatrix * transform.localToWorldMatrix);
        }
        x.sharedMesh.bindposes = matrices.ToArray();
        x.sharedMesh.boneWeights = s.sharedMesh.boneWeights;
        x.bones = boneList.ToArray();
        x.materials = s.materials;
        Destroy(this);
    }
}
