/*
 * Teleport trigger: when a collider whose CCharacterAttr reports IsPC enters, it asks the
 * MainController on the main_control object, found once in Start, to enter scene_name.
 */
using UnityEngine;  


class TeleportManager : MonoBehaviour 
{ 
    public string scene_name = string.Empty;

    GameObject objMain;
    MainController controlleMain;

    void Start() 
    { 
        objMain = GameObject.FindGameObjectWithTag("main_control"); 
        if (objMain) 
        { 
            controlleMain = objMain.GetComponent<MainController>();
        }
    } 

    void OnTriggerEnter(Collider other) 
    { 
        CCharacterAttr characterAttr = other.gameObject.GetComponent<CCharacterAttr>(); 
        if (characterAttr && characterAttr.IsPC) 
        { 
            controlleMain.OnEnterTeleport(scene_name);
        } 
    } 
} 
