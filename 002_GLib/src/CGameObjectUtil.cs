/*
 * Keeps per-name reference counts of the textures, audio clips and animations used by GameObject
 * hierarchies, and offers hierarchy search and listing helpers. Attached as a component, it walks
 * its own hierarchy in Awake and raises the counts. In OnDestroy it walks the hierarchy again and
 * lowers them, and it unloads any audio clip or texture whose count drops to zero or below. Every
 * walk uses the same loop: pop the front of a waiting list and push that node's children onto the
 * front. The counters are static, so they are shared by all instances, and they are matched only
 * by asset name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CGameObjectUtil : MonoBehaviour
{
    /// <summary>
    /// Texture counts keyed by texture name. These names start at 1, so each needs one release
    /// beyond its counted uses before it unloads: "white" counted once becomes 2, and one release
    /// leaves 1.
    /// </summary>
    private static Dictionary<String, int> s_mapTexCounter = new Dictionary<string,int>()
    {
        {"Default-Particle", 1 },
        {"alhpa_0", 1 },
        {"alpha_50", 1 },
        {"alpha_60", 1 },
        {"black", 1 },
        {"white", 1 },
    };

    private static Dictionary<String, int> s_mapAudioCounter = new Dictionary<string, int>();
    private static Dictionary<String, int> s_mapAnimateCounter = new Dictionary<string, int>();

    /// <summary>
    /// Prints a heading, then one line per entry, with the count right-aligned in six columns
    /// before the name.
    /// </summary>
    static void _ReportMap(Dictionary<String, int> map, String sname)
    {
        Console.Write("====" + sname + "\n");
        foreach (var item in map)
        {
            Console.Write(String.Format("   {0,6}  {1}\n", item.Value, item.Key));
        }
    }
    public static void Report()
    {
        _ReportMap(s_mapTexCounter, "texture");
        _ReportMap(s_mapAudioCounter, "audio");
        _ReportMap(s_mapAnimateCounter, "animate");
    }

    // Use this for initialization
    public void Awake()
    {
        if (gameObject)
        {
            CountResource(gameObject);
        }
    }

    /// <summary>
    /// Lowers the counts for the whole hierarchy and may unload assets, then hands this component
    /// to MRelease.ClearAllObjectPoint.
    /// </summary>
    public void OnDestroy()
    {
        if (gameObject)
        {
            ReleaseObj(gameObject);
        }

        MRelease.ClearAllObjectPoint(this);
    }

    /// <summary>
    /// Adds one to the count for the name, creating the entry at 1 the first time the name is seen.
    /// </summary>
    static void _Counter(Dictionary<String, int> map, String name)
    {
        if( map.ContainsKey(name) )
        {
            map[name]++;
        }
        else
        {
            map.Add(name, 1);
        }
    }

    /// <summary>
    /// Returns the count after decrementing it. An unknown name returns 0 without being added. The
    /// entry is never removed, so repeated calls can drive the count below zero.
    /// </summary>
    static int _DeCounter(Dictionary<String, int> map, String name)
    {
        if ( !map.ContainsKey(name) )
        {
            return 0;
        }
        return --map[name];
    }

    /// <summary>
    /// Counts every animation state in the object's Animation, its AudioSource clip, and the main
    /// texture of its shared material. It then counts the main texture of each entry in
    /// sharedMaterials as well, so the first material's texture is counted in both places.
    /// </summary>
    static void _CountRes(GameObject objGo)
    {
        if (objGo.GetComponent<Animation>() != null)
        {
            foreach (AnimationState aState in objGo.GetComponent<Animation>())
            {
                _Counter(s_mapAnimateCounter, aState.name);
            }
        }

        if (objGo.GetComponent<AudioSource>() && objGo.GetComponent<AudioSource>().clip)
        {
            _Counter(s_mapAudioCounter, objGo.GetComponent<AudioSource>().clip.name);
        }

        if (objGo.GetComponent<Renderer>())
        {
            if(objGo.GetComponent<Renderer>().sharedMaterial && objGo.GetComponent<Renderer>().sharedMaterial.mainTexture)
            {
                _Counter(s_mapTexCounter, objGo.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
            }

            foreach (Material material in objGo.GetComponent<Renderer>().sharedMaterials)
            {
                if(material.mainTexture)
                {
                    _Counter(s_mapTexCounter, material.mainTexture.name);
                }
            }
        }
    }

    /// <summary>
    /// Lowers the counts for the whole hierarchy through _ReleaseCounter but unloads nothing;
    /// ReleaseObj is the walk that also unloads.
    /// </summary>
    public static void ReleaseResCount(GameObject go)
    {
        Transform tran = go.transform;
        // A list of (transform, depth) pairs that acts as a stack. Children are inserted at index
        // 0 and taken from index 0, which gives a depth-first walk in reverse sibling order: for
        // children A then B, the list becomes [B, A], so B's subtree is visited first.
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;
        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (item.Key.gameObject)
            {
                _ReleaseCounter(item.Key.gameObject);
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }
    }

    /// <summary>
    /// Runs the same depth-first walk as ReleaseResCount, but raises the counts through _CountRes
    /// for each node.
    /// </summary>
    public static void CountResource(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;
        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (item.Key.gameObject)
            {
                _CountRes(item.Key.gameObject);
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }
    }

    /// <summary>
    /// Returns the root and every descendant in walk order, with the root at index 0.
    /// </summary>
    public static GameObject[] GetChildObjects(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;

        List<GameObject> ls = new List<GameObject>();

        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while( bLoop )
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if(item.Key.gameObject)
            {
                ls.Add(item.Key.gameObject);
            }

            if(lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }

        return ls.ToArray();
    }

    /// <summary>
    /// Prints one line per node: a "+" for each level of depth, then the name and the runtime
    /// Transform type. The root has no "+" and its children have one.
    /// </summary>
    public static void ListObjectHierarchy(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;

        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while( bLoop )
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            // The number of "+" marks comes from the depth stored with the node, which is one more
            // than its parent's depth.
            string sSpliter = string.Empty;
            for (int i = 0; i < item.Value; i++)
            {
                sSpliter += "+";
            }

            Console.Write(String.Format("{0} {1} {2}\n", sSpliter, item.Key.name, item.Key.GetType()));

            if(lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }
    }

    /// <summary>
    /// Mirrors _CountRes: it decrements the same names in the same order, so a count followed by
    /// this release restores each counter.
    /// </summary>
    public static void _ReleaseCounter(GameObject objGo)
    {
        if (objGo.GetComponent<Animation>() && objGo.GetComponent<Animation>())
        {
            foreach (AnimationState aState in objGo.GetComponent<Animation>())
            {
                _DeCounter(s_mapAnimateCounter, aState.name);
            }
        }

        if (objGo.GetComponent<AudioSource>() && objGo.GetComponent<AudioSource>().clip)
        {
            _DeCounter(s_mapAudioCounter, objGo.GetComponent<AudioSource>().clip.name);
        }

        if (objGo.GetComponent<Renderer>())
        {
            if (objGo.GetComponent<Renderer>().sharedMaterial && objGo.GetComponent<Renderer>().sharedMaterial.mainTexture)
            {
                _DeCounter(s_mapTexCounter, objGo.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
            }

            foreach (Material material in objGo.GetComponent<Renderer>().sharedMaterials)
            {
                if (material.mainTexture)
                {
                    _DeCounter(s_mapTexCounter, material.mainTexture.name);
                }
            }
        }
    }

    /// <summary>
    /// Decrements like _ReleaseCounter, and unloads an audio clip or texture through
    /// Resources.UnloadAsset once its count is 0 or below. A name that was never counted also
    /// returns 0 and is unloaded. Returns true if an Animation exists, or if an audio clip or a
    /// sharedMaterials texture was unloaded.
    /// </summary>
    public static bool _ReleaseRes(GameObject objGo)
    {
        bool bRes = false;
        if (objGo.GetComponent<Animation>() != null)
        {
            foreach (AnimationState aState in objGo.GetComponent<Animation>())
            {
                // Animations are only logged here when their count runs out; they are never
                // unloaded.
                int n = _DeCounter(s_mapAnimateCounter, aState.name);
                if (n <= 0)
                {
                    Console.Write("animation releaseed : " + aState.name + "\n");
                }
            }
            bRes = true;
        }

        if (objGo.GetComponent<AudioSource>() && objGo.GetComponent<AudioSource>().clip)
        {
            int n = _DeCounter(s_mapAudioCounter, objGo.GetComponent<AudioSource>().clip.name);
            if (n <= 0)
            {
                Console.Write("audio releaseed : " + objGo.GetComponent<AudioSource>().clip.name + "\n");
                Resources.UnloadAsset(objGo.GetComponent<AudioSource>().clip);

                bRes = true;
            }
        }

        if (objGo.GetComponent<Renderer>())
        {
            if (objGo.GetComponent<Renderer>().sharedMaterial && objGo.GetComponent<Renderer>().sharedMaterial.mainTexture)
            {
                // Unloading here does not set bRes; only the audio clip and sharedMaterials
                // branches do.
                int n = _DeCounter(s_mapTexCounter, objGo.GetComponent<Renderer>().sharedMaterial.mainTexture.name);
                if (n <= 0)
                {
                    Console.Write("tex releaseed : " + objGo.GetComponent<Renderer>().sharedMaterial.mainTexture.name + "\n");
                    Resources.UnloadAsset(objGo.GetComponent<Renderer>().sharedMaterial.mainTexture);
                }
            }

            foreach (Material material in objGo.GetComponent<Renderer>().sharedMaterials)
            {
                if (material.mainTexture)
                {
                    int n = _DeCounter(s_mapTexCounter, material.mainTexture.name);
                    if( n <= 0 )
                    {
                        Texture tex = material.mainTexture;

                        Console.Write("tex releaseed : " + tex.name + "\n");
                        Resources.UnloadAsset(tex);

                        bRes = true;
                    }
                }
            }
        }

        return bRes;
    }

    /// <summary>
    /// Releases the resources of each node before pushing its children. The nodes come in the same
    /// order as in the other walks.
    /// </summary>
    public static void ReleaseObj(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;

        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            if (item.Key.gameObject)
            {
                _ReleaseRes(item.Key.gameObject);
            }

            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }
    }

    /// <summary>
    /// Unloads the texture it is given first, if asked, then loads from Resources and writes the
    /// result back into tex. If the load fails, tex becomes null and the method returns false.
    /// </summary>
    public static bool LoadTexture(string path, ref Texture tex, bool bReleaseOld)
    {
        if (tex && bReleaseOld)
        {
            Resources.UnloadAsset(tex);
        }

        tex = (Texture)Resources.Load(path, typeof(Texture));
        return tex!=null;
    }

    /// <summary>
    /// Returns the first object with the given tag: the root first, then breadth across each popped
    /// node's children. All children of a node are tested, in forward order, before the walk
    /// descends into the last of them.
    /// </summary>
    public static GameObject FindObjectWithTag(Transform tran, string sTag)
    {
        Transform tOri = tran;

        if ( tOri.gameObject && tOri.gameObject.tag == sTag)
        {
            return tOri.gameObject;
        }

        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;
        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tOri, 0);

        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                if (child.gameObject && child.gameObject.tag == sTag)
                {
                    return child.gameObject;
                }
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search order as FindObjectWithTag, but compares GameObject names; returns null if no
    /// node matches.
    /// </summary>
    public static GameObject FindObjectWithName(Transform tran, string sName)
    {
        Transform tOri = tran;

        if (tOri.gameObject && tOri.gameObject.name == sName)
        {
            return tOri.gameObject;
        }

        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;
        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tOri, 0);

        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                if (child.gameObject && child.gameObject.name == sName)
                {
                    return child.gameObject;
                }
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }

        return null;
    }

    // Find Component which name is specific main name
    public static bool FindComponentWithName<T, C>(Transform tran, string sName, T t, ref C com, bool bPrintInfo)
        where C : Component
        where T : Type
    {
        Transform tOri = tran;

        if (tOri.gameObject && tOri.gameObject.name == sName)
        {
            com = (C)tOri.gameObject.GetComponent(t);
            return com != null;
        }

        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;
        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tOri, 0);

        bool bLoop = true;

        while( bLoop )
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                if( child.gameObject && child.gameObject.name == sName )
                {
                    com = (C)child.gameObject.GetComponent(t);
                    return com != null;
                }
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if( lsWaiting.Count > 0 )
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }

        if (bPrintInfo)
        {
            String sReport = "can't find {0} in {1}";
            // The first placeholder gets the root transform's name and the second gets the name of
            // T.
            Console.WriteLine(String.Format(sReport, tran.name, typeof(T).Name));
        }
        return false;
    }

    // Find Transform which name is specific main name
    public static Transform FindTransformWithName(Transform tran, string sName)
    {
        Transform tOri = tran;

        // First Check root
        if (tOri.name == sName)
        {
            return (Transform)tOri;
        }

        // then deep search
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;
        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tOri, 0);

        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                if (child.name == sName)
                {
                    return (Transform)child;
                }
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }

        return null; // can't find it
    }

    /// <summary>
    /// Sets the active flag on direct children only; deeper descendants and the object itself are
    /// left unchanged.
    /// </summary>
    public static void ActiveOnChild(GameObject go, bool bActive)
    {
        foreach (Transform child in go.transform)
        {
            if (child.gameObject == null)
                continue;

            child.gameObject.active = bActive;
        }
    }

    /// <summary>
    /// Collects every GameObject whose transform has no parent and prints each one's hierarchy with
    /// subtree sizes. Resources.FindObjectsOfTypeAll can also return objects that are not in a
    /// loaded scene.
    /// </summary>
    public static void ListGameObjectStrut()
    {
        List<GameObject> lsRoot = new List<GameObject>();
        GameObject[] arrGos = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));
        foreach(GameObject go in arrGos)
        {
            if( go.transform.parent == null )
            {
                lsRoot.Add(go);
            }
        }

        foreach (GameObject go in lsRoot)
        {
            _ListObjectHierarchyWithCount(go);
        }
    }

    /// <summary>
    /// Returns the number of nodes in the subtree, counting the root, so an object with no children
    /// gives 1.
    /// </summary>
    static int _CountSubGameObjects(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;

        int nCount = 0;

        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while (bLoop)
        {
            ++nCount;
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }

        return nCount;
    }

    /// <summary>
    /// Prints the same layout as ListObjectHierarchy, with each node's subtree size in parentheses
    /// instead of its type. Each node's subtree is walked again to get that size, so the total work
    /// grows with depth times node count.
    /// </summary>
    static void _ListObjectHierarchyWithCount(GameObject go)
    {
        Transform tran = go.transform;
        List<KeyValuePair<Transform, int>> lsWaiting = new List<KeyValuePair<Transform, int>>();
        int n_Level = 0;

        KeyValuePair<Transform, int> item = new KeyValuePair<Transform, int>(tran, 0);
        bool bLoop = true;

        while (bLoop)
        {
            n_Level = item.Value + 1;
            foreach (Transform child in item.Key)
            {
                lsWaiting.Insert(0, new KeyValuePair<Transform, int>(child, n_Level));
            }

            string sSpliter = string.Empty;
            for (int i = 0; i < item.Value; i++)
            {
                sSpliter += "+";
            }

            Console.Write(String.Format("{0} {1} ( {2} )\n", sSpliter, item.Key.name, _CountSubGameObjects(item.Key.gameObject)));

            if (lsWaiting.Count > 0)
            {
                item = lsWaiting[0];
                lsWaiting.RemoveAt(0);
            }
            else
            {
                bLoop = false;
            }
        }
    }
}
