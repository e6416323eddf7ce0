/*
 * Loads effect prefabs from Resources/SFX by name, caches each one found in a static dictionary
 * shared by all instances, and instantiates copies on request; Clear empties the cache so later
 * requests load again.
 */
using UnityEngine;
using System.Collections.Generic;

class PlaySFX: MonoBehaviour
{
    private static Dictionary<string, Object> m_mapSFXs = new Dictionary<string, Object>();

    public static Object GetSFX(string sName)
    {
        if (sName != null)
        {
            if (m_mapSFXs.ContainsKey(sName))
                return m_mapSFXs[sName];
        }

        Object objPrefab = Resources.Load("SFX/" + sName, typeof(GameObject)) as Object;
        // A miss returns null and caches nothing, so asking for that name again repeats the load.
        if (objPrefab != null)
        {
            m_mapSFXs.Add(sName, objPrefab);
            return objPrefab;
        }
        return null;
    }

    public static void Clear()
    {
        m_mapSFXs.Clear();
    }


    void Awake()
    {
    }

    public void InitData()
    {
    }

    // Create SFX
    public GameObject CreateSFX(string name)
    {
        Object objPrefab = GetSFX(name);
        if (objPrefab != null)
            return Instantiate(objPrefab) as GameObject;

        return null;
    }
};
