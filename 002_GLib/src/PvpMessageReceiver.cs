/*
 * Sends gameplay events of its own object over the network. Each event method sends an RPC named
 * SendSyncMessage through syncObj's NetworkView to the other peers. The RPC carries the event
 * name, the current position, the facing direction and JSON arguments. It sends only when syncObj
 * exists and its view is owned locally.
 */
using UnityEngine;
using System.Reflection;
using System.Diagnostics;

public class PvpMessageReceiver : MonoBehaviour {

  public GameObject syncObj;

  private void SendSyncMessage(string methodName = null, string json = "[]") {
    if(syncObj && syncObj.GetComponent<NetworkView>().isMine) {
      // The name is resolved before the call is deferred. Frame 1 is then the event method, so
      // DidFire sends "DidFire".
      methodName = methodName ?? new StackTrace().GetFrame(1).GetMethod().Name;
      CDaemon.CallAfterOneFrame(() => {
        syncObj.GetComponent<NetworkView>().RPC("SendSyncMessage", RPCMode.Others, methodName, transform.position, transform.forward, json);
      });
    }
  }

  #region Cmds
  void DidFire() {
    SendSyncMessage(json: "[]");
  }

  void DidAttakSkill() {
    SendSyncMessage(json: "[]");
  }

  void DidDodge() {
    SendSyncMessage(json: "[]");
  }

  void DidRevive() {
    SendSyncMessage(json: "[]");
  }

  void OnDead() {
    SendSyncMessage(json: "[]");
  }

  void OnHurtWithEvent(CHurtInfo hurt_info) {
  }

  void PlayMyTake() {
    SendSyncMessage(json: "[]");
  }

  void PlayAttack(int takeId) {
    // A take id of 3 is sent as the JSON array "[3]".
    SendSyncMessage(json: string.Format("[{0}]", takeId));
  }

  // 進行訊號同步
  public void SyncActive() {
    // Sends "[true]" or "[false]" depending on whether this object is active.
    SendSyncMessage(json: gameObject.activeSelf ? "[true]" : "[false]");
  }
  #endregion
}
