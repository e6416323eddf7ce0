/*
 * Links a networked sync object to one character GameObject and keeps remote copies of that
 * character in step with its owner. The owner serializes position, facing, move speed and HP
 * through unreliable state sync. Receivers store start and end targets, and Update walks the
 * remote character toward the end target at the synced speed while blending its facing. Static
 * creators spawn the sync object with Network.Instantiate and send buffered RPCs that build the
 * remote copies. Each new copy asks the owner for its state through RequestForInit and stays
 * hidden until a SyncActive message arrives; SendSyncMessage relays other named events to the
 * character.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 168
#pragma warning disable 219
#pragma warning disable 414
public class PvpNetworkView : MonoBehaviour
{
    /// <summary>
    /// Realtime of the last state received; Update measures elapsed time from it.
    /// </summary>
    float lastSyncTime;
    /// <summary>
    /// Gap between the last two received states, used as the facing blend duration and as one
    /// prediction time.
    /// </summary>
    float syncDelay;
    bool initialized;
    /// <summary>
    /// When set, the next Update moves the targets to the character instead of moving the
    /// character.
    /// </summary>
    bool artMove;

    /// <summary>
    /// Nullable, so the first write always differs from it and sends SyncActive once.
    /// </summary>
    bool? lastActiveSelf;

    Vector3 syncStartPosition;
    Vector3 syncEndPosition;
    Vector3 syncStartForward = Vector3.forward;
    Vector3 syncEndForward = Vector3.forward;

    float syncMoveSpeed;

    GameObject _character;
    /// <summary>
    /// Debug marker parented under the character at zero local offset.
    /// </summary>
    Transform pos;
    /// <summary>
    /// Debug marker detached to world space and placed at the last serialized position.
    /// </summary>
    Transform serverPos;

    public static bool debug;
    /// <summary>
    /// Prediction mode: 1 adds syncDelay, 2 adds latency, 3 adds both; other values add nothing.
    /// </summary>
    public static int prediction;

    GameObject character
    {
        get { return _character; }
        // Assigning null detaches the marker; the assignment inside the condition stores the new
        // character first.
        set
        {
            pos.parent = (_character = value) ? _character.transform : null;
            pos.localPosition = pos.localEulerAngles = Vector3.zero;
        }
    } 
    CCharacterAttr charAttribute { get { return character.GetComponent<CCharacterAttr>(); } }

    void Awake()
    {
        // Unreliable sync sends only the latest state, and observed makes OnSerializeNetworkView
        // run on this component.
        GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.Unreliable;
        GetComponent<NetworkView>().observed = this;

        pos = transform.Find("Pos");
        serverPos = transform.Find("ServerPos");

        // Detached and kept across scene loads together with this object, so OnDestroy removes it
        // by hand.
        serverPos.parent = null;
        DontDestroyOnLoad(serverPos);
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        // Removing buffered RPCs stops players who join later from recreating this view.
        Network.RemoveRPCs(GetComponent<NetworkView>().viewID);
        if (serverPos)
            Destroy(serverPos.gameObject);
        if (character)
            Destroy(character);
    }

    void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        if (!character) return;

        // Only the writer checks this, and only when the character has a PvpMessageReceiver.
        if (stream.isWriting && lastActiveSelf != character.activeSelf && character.GetComponent<PvpMessageReceiver>())
        {
            lastActiveSelf = character.activeSelf;
            character.GetComponent<PvpMessageReceiver>().SyncActive();
        }

        // An inactive character serializes nothing, so no state is exchanged while it is hidden.
        if (!character.activeSelf) return;

        Vector3 position = character.transform.position;
        Vector3 forward = character.transform.forward;
        syncMoveSpeed = character.GetComponent<SuperCharController>().GetSpeed();
        int HP = charAttribute.HP;
        
        // Serialize writes these locals when sending and overwrites them with received values when
        // reading, so the order must match on both sides.
        stream.Serialize(ref position);
        stream.Serialize(ref forward);
        stream.Serialize(ref syncMoveSpeed);
        stream.Serialize(ref HP);

        if (stream.isReading)
        {
            float now = Time.realtimeSinceStartup;
            float latency = (float)(Network.time - info.timestamp);
            syncDelay = now - lastSyncTime;
            lastSyncTime = now;
            // Characters with a collision-detecting CharacterController are never extrapolated.
            bool noPrediction = character.GetComponent<CharacterController>() && character.GetComponent<CharacterController>().detectCollisions;
            float predictionTime = 0;
            switch (noPrediction ? 0 : prediction)
            {
                case 1:
                    predictionTime = syncDelay;
                    break;
                case 2:
                    predictionTime = latency;
                    break;
                case 3:
                    predictionTime = syncDelay + latency;
                    break;
            }

            syncStartPosition = character.transform.position;
            // Speed 4, forward (0,0,1) and predictionTime 0.25 put the end target 1 unit ahead of
            // the received position.
            syncEndPosition = position + syncMoveSpeed * forward * predictionTime;
            syncStartForward = character.transform.forward;
            // A zero forward keeps the previous facing target.
            syncEndForward = forward != Vector3.zero ? forward : syncEndForward;

            character.GetComponent<SuperCharController>().SetSpeed(syncMoveSpeed);
            // HP is written straight into the attribute array when it differs.
            if (charAttribute.HP != HP)
                charAttribute.m_Attr[(int)PARAM_INDEX.PARAM_HP] = HP;
        }

        serverPos.position = position;
    }

    void Update()
    {

        // Once initialized, the owner tears down the networked object after its character is gone.
        if (GetComponent<NetworkView>().isMine && initialized && !character)
        {
            Network.RemoveRPCs(GetComponent<NetworkView>().viewID);
            Network.Destroy(GetComponent<NetworkView>().viewID);
        }

        if (!character) return;

        if (!GetComponent<NetworkView>().isMine)
        {
            float timePassed = Time.realtimeSinceStartup - lastSyncTime;
            // With syncDelay 0.1 and 0.05 seconds passed, the ratio is 0.5; Vector3.Lerp clamps
            // anything above 1 to the end facing.
            float lerpRatio = (timePassed / syncDelay);

            if (artMove)
            {
                artMove = false;
                syncStartPosition = syncEndPosition = character.transform.position;
            }
            else if(character.transform.position != syncEndPosition)
            {
                Vector3 diff = (syncEndPosition - character.transform.position);
                // A near-zero speed is raised to 1 so a leftover gap still closes, for example 0.5
                // units closes in half a second.
                float moveSpeed = syncMoveSpeed > 0.1f ? syncMoveSpeed : 1f;
                float moveDistance = moveSpeed * Time.deltaTime;

                // Taking the minimum keeps the step from overshooting the target.
                character.transform.position += (diff.normalized) * Mathf.Min(diff.magnitude, moveDistance);
            }

            // Facing is blended only while moving; otherwise it snaps to the target.
            Vector3 newDir = syncMoveSpeed > 0.1f ? Vector3.Lerp(syncStartForward, syncEndForward, lerpRatio) : syncEndForward;
            Vector3 prevPos = character.transform.position;
            character.transform.forward = newDir != Vector3.zero ? newDir : syncEndForward;
        }

        // Both markers show only in debug mode and only while the character is active.
        pos.gameObject.SetActive(debug && character.activeSelf);
        serverPos.gameObject.SetActive(debug && character.activeSelf);
    }

    public static void CreateLocalPlayer(GameObject pc, int pcMode)
    {
        // The player's string form is parsed as an int and used both as the view group and as the
        // client id in the RPC.
        int port = System.Convert.ToInt32(Network.player.ToString());

        var sync = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject;
        sync.GetComponent<NetworkView>().group = port;
        sync.name = string.Format("_Local_PC_{0}", sync.GetComponent<NetworkView>().viewID);
        sync.GetComponent<PvpNetworkView>().character = pc;
        sync.GetComponent<PvpNetworkView>().initialized = true;
        // OthersBuffered lets players who join later still create the remote copy; the prefab name
        // and the character name are sent empty.
        sync.GetComponent<NetworkView>().RPC("CreateRemotePlayer", RPCMode.OthersBuffered, (object)string.Empty, (object)pcMode, (object)string.Empty, MainController.instance.GetPlayer().ToJson(), port);

        // Parenting puts the character under the sync object, which ChangeWeapon relies on through
        // transform.root.
        pc.transform.parent = sync.transform;
        pc.AddComponent<PvpMessageReceiver>().syncObj = sync;
    }

    [RPC]
    void CreateRemotePlayer(string prefabName, int pcMode, string pcName, string charAttrJson, int clientId, NetworkMessageInfo info)
    {
        GetComponent<NetworkView>().group = clientId;
        name = string.Format("_Remote_PC_{0}", info.networkView.viewID);

        // Waits for MainController to exist, then two more frames, before building the character.
        CDaemon.UntilCall(
            () => MainController.instance,
            () =>
            { 
                CDaemon.CallAfterFrames(2, delegate 
                {  
                    character = MainController.instance.CreateRemotePC(charAttrJson, pcMode);
                    character.transform.parent = transform;
                    character.GetComponent<SuperCharController>().bIsRemote = true;
                    // The copy starts hidden and far above the scene until the owner's SyncActive
                    // reply places and activates it.
                    character.SetActive(false);
                    character.transform.position += Vector3.up * +999999f;
                    GetComponent<NetworkView>().RPC("RequestForInit", info.sender);
                });
            }
        );
    }

    public static void CreateLocalNpc(GameObject npc, int monsterId, int aiId, int boss, bool mainTarget, float attrRate, int nameId)
    {
        // Only a server or an unconnected peer spawns networked NPCs.
        if (Network.isClient)
            return;

        var sync = Network.Instantiate(Resources.Load("PvpSyncObj"), Vector3.zero, Quaternion.identity, 0) as GameObject;
        sync.name = string.Format("_Local_NPC_{0}", sync.GetComponent<NetworkView>().viewID);
        sync.GetComponent<PvpNetworkView>().character = npc;
        sync.GetComponent<PvpNetworkView>().initialized = true;
        sync.GetComponent<NetworkView>().RPC("CreateRemoteNpc", RPCMode.OthersBuffered, (object)monsterId, aiId, boss, mainTarget, attrRate, nameId);

        npc.transform.parent = sync.transform;
        npc.AddComponent<PvpMessageReceiver>().syncObj = sync;
    }

    [RPC]
    void CreateRemoteNpc(int monsterId, int aiId, int boss, bool mainTarget, float attrRate, int nameId, NetworkMessageInfo info)
    {
        // The remote side only renames itself and builds no character.
        name = string.Format("_Remote_NPC_{0}", info.networkView.viewID);
    }

    public static void ResetLocalNpc(GameObject npc, int monsterId, int aiId, int boss, bool mainTarget, float attrRate)
    {
    }

    [RPC]
    void ResetRemoteNpc(int monsterId, int aiId, int boss, bool mainTarget, float attrRate)
    {
    }

    [RPC]
    void RequestForInit(NetworkMessageInfo info)
    {
        // The owner replies to the requester alone, and only once its own view is initialized.
        CDaemon.UntilCall(
            () => initialized, 
            () =>
        {
            // The active state travels as a one-element JSON list, which SyncActive parses.
            GetComponent<NetworkView>().RPC("SendSyncMessage", info.sender, (object)"SyncActive", character.transform.position, character.transform.forward, character.activeSelf ? "[true]" : "[false]");
        }
        );
    }

    [RPC]
    void SendSyncMessage(string methodName, Vector3 position, Vector3 forward, string json, NetworkMessageInfo info)
    {
        if (!character || !enabled) return;

        // One frame later the pose is reset to the sent values, overriding any movement in
        // between.
        CDaemon.CallAfterOneFrame(delegate
        {
            if (character)
            {
                character.transform.position = syncStartPosition = syncEndPosition = position;
                character.transform.forward = syncStartForward = syncEndForward = forward;
            }
        });

        // Owner event names are mapped to the local methods that replay them; DidInStage activates
        // the character and is still forwarded below.
        if (methodName == "DidAttack")
            methodName = "_ShowDragAtk";
        else if(methodName == "DidRevive")
            methodName = "DoRevive";
        else if(methodName == "DidInStage")
            character.SetActive(true);
        else if (methodName == "PlayAttack")
        {
            // Expects a JSON list whose first element is the attack index.
            int attack = System.Convert.ToInt32((MiniJSON.Json.Deserialize(json) as IList)[0]);
            character.SendMessage("_PlayAttack", attack, SendMessageOptions.DontRequireReceiver);
            return;
        }
        else if (methodName == "SyncActive")
        {
            // The pose is set at once, while activation waits a frame; setting initialized lets
            // this copy answer RequestForInit as well.
            character.transform.position = syncStartPosition = syncEndPosition = position;
            character.transform.forward = syncStartForward = syncEndForward = forward;
            bool val = System.Convert.ToBoolean((MiniJSON.Json.Deserialize(json) as IList)[0]);
            CDaemon.CallAfterOneFrame(delegate
            {
                character.SetActive(val);
                initialized = true;
            });
            return;
        }
        else if(methodName == "OnHurtWithEvent")
        {
            // Hurt events are dropped here.
            return;
        }
        
        // Names not handled above are sent with no argument and need no receiver.
        character.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }

    public static void ChangeWeapon(GameObject pc)
    {
        // The character's root is its sync object, so only the owner sends the buffered RPC.
        var networkView = pc.transform.root.GetComponent<NetworkView>();

        if (networkView && networkView.isMine)
        {
            networkView.RPC("ChangeRemoteWeapon", RPCMode.OthersBuffered);
        }
    }

    [RPC]
    void ChangeRemoteWeapon()
    {
        MainController.instance.DoChangeRemoteWeapon();
    }
}
