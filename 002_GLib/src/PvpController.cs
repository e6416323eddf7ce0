/*
 * Handles the PvP game session on top of NetworkController. The server waits for the main
 * controller object and then sends a buffered StartGame RPC with the selected level, onslaught and
 * wave. Clients store these values and release the loading page. It also links MainController
 * events to PvpNetworkView and relays JSON RemoteMessage RPCs to subscribers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(NetworkController))]
public class PvpController : MonoBehaviour {
  private int orgLoadedLevel;
  private List<GameObject> sceneObjects = new List<GameObject>();
  public static bool debug = false;

  public event Action<string, NetworkMessageInfo> remoteMessageHandler;
  public event Action onServerInitialized;

  public bool blockStartGame = false;

  private static PvpController instance;

  public static PvpController Instance {
    get {
      return instance;
    }
  }

  private GameObject mainController {
    get {
      return GameObject.FindGameObjectWithTag("main_control");
    }
  }

  void Awake() {
    // Assert only logs an exception, so a second instance still replaces the first one here.
    Assert(!instance, "There has been a PvpController instance");
    instance = this;
    orgLoadedLevel = Application.loadedLevel;
    MainController.onPlayerCreated += PvpNetworkView.CreateLocalPlayer;
    MainController.onNpcCreated += PvpNetworkView.CreateLocalNpc;
    MainController.onChangeWeapon += PvpNetworkView.ChangeWeapon;
    CommandLine.commandHandler += CommandHandler;

    // disable framerate control
    Application.targetFrameRate = int.MaxValue;

    // Adds a NetworkView that observes this component when none exists, so OnSerializeNetworkView
    // and the RPCs below have a view to use.
    if (!GetComponent<NetworkView>()) {
      gameObject.AddComponent<NetworkView>().observed = this;
      GetComponent<NetworkView>().stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
    }
  }

  bool CommandHandler (string[] cmd) {
    var c = cmd[0].ToLower();
    if(c == "initpvp") {
      if(GetComponent<NetworkController>()) {
        GetComponent<NetworkController>().InitializeServer(
          cmd.Length > 1 ? cmd[1] : "New Game",
          cmd.Length > 2 ? new[] { "true", "1", "t" }.Contains(cmd[2].ToLower()) : false,
          15, 25000);
      }
    }
    else
      return false;
    return true;
  }

  void OnDestroy() {
    Network.RemoveRPCs(GetComponent<NetworkView>().viewID);
    MainController.onPlayerCreated -= PvpNetworkView.CreateLocalPlayer;
    MainController.onNpcCreated -= PvpNetworkView.CreateLocalNpc;
    MainController.onChangeWeapon -= PvpNetworkView.ChangeWeapon;
    CommandLine.commandHandler -= CommandHandler;

    instance = null;
  }

  void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info) {
    // Sends or reads a single true flag, and only while an object tagged main_control exists.
    if (!mainController) return;

    bool sync = true;
    stream.Serialize(ref sync);
  }

  private void Assert(bool condition, string message) {
    if(condition) return;
    var st = new System.Diagnostics.StackTrace(true);
    // Frame 1 is the caller of Assert, so the message names the method and file that failed the
    // check.
    var file = System.IO.Path.GetFileName(st.GetFrame(1).GetFileName());
    var method = st.GetFrame(1).GetMethod().Name + "@" + (file ?? string.Empty);
    var exc = new Exception(string.Format("{0}, {1}", method, message));
    Debug.LogException(exc);
  }

  void OnServerInitialized() {
    MainController.multiplayer = true;
    LoadingPage.m_bBlock = false; // Give a chance to app controller
    var iLevel = MPlayerPrefab.GetInt("Selected_Multiplayer_Level");
    var iOnslaught = MPlayerPrefab.GetInt("Selected_Multiplayer_Onslaught");
    var iBeginWave = MPlayerPrefab.GetInt("Selected_Multiplayer_Wave");
    // Waits until the main_control object exists before sending StartGame. OthersBuffered keeps
    // the RPC so that clients who join later also receive it.
    CDaemon.UntilCall(
      () => mainController
      , () => GetComponent<NetworkView>().RPC("StartGame", RPCMode.OthersBuffered, iLevel, iOnslaught, iBeginWave));
    if (onServerInitialized != null) onServerInitialized();
  }

  void OnConnectedToServer() {
  }

  void OnDisconnectedFromServer(NetworkDisconnection info) {
    Debug.Log("Reload scene after disconnected from server");

    if(MainController.instance)
      MainController.instance.ExitGame();
  }

  void OnSceneObjectCreated(GameObject sceneObj) {
    sceneObjects.Add(sceneObj);
  }

  [RPC]
  private void StartGame(int iLevel, int iOnslaught, int iBeginWave) {
    MainController.multiplayer = true;
    MPlayerPrefab.SetInt("Selected_Multiplayer_Level", iLevel);
    MPlayerPrefab.SetInt("Selected_Multiplayer_Onslaught", iOnslaught);
    MPlayerPrefab.SetInt("Selected_Multiplayer_Wave", iBeginWave);
    // The loading page is released only once blockStartGame is false.
    CDaemon.UntilCall(
      () => !blockStartGame
      , () => LoadingPage.m_bBlock = false);
  }

  #region Bind RPC
  [RPC] private void RemoteMessage(string json, NetworkMessageInfo info) {
    if(debug)
      Debug.Log(string.Format("RemoteMessage: {0}", json));
    // Forwards every incoming JSON message and its sender info to the subscribers of
    // remoteMessageHandler.
    if(remoteMessageHandler != null) remoteMessageHandler(json, info);
  }

  public void SendRemoteMessage(string json, NetworkPlayer target) {
    GetComponent<NetworkView>().RPC("RemoteMessage", target, json);
  }

  public void SendRemoteMessage(string json, RPCMode mode = RPCMode.All) {
    GetComponent<NetworkView>().RPC("RemoteMessage", mode, json);
  }
  #endregion
}
