/*
 * Runs the multiplayer lobby on Unity's legacy networking: it polls the master server for hosts,
 * pings them, and draws an optional test GUI for creating, joining and inspecting games. The GUI
 * works through a single guiHandler delegate: Prompt and the host list store a modal-window
 * closure in it, OnGUI runs it last each frame, and connection callbacks clear it. A failed join
 * retries in order with the host's GUID and then its proxy before it loads the main scene. Console
 * commands and log lines reach it through CommandLine handlers, which are registered in Awake and
 * removed in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class NetworkController : MonoBehaviour {
  public static string gameType = "kfpvp";
  public static string defaultIp = "127.0.0.1";
  public static int defaultPort = 25000;
  public static float refreshTime = 10;
  public bool test = false;

  //--------------------//
  #region Singleton
  public static NetworkController Instance { get; private set; }
  #endregion

  //--------------------//
  #region Server List
  HostData lastHost = null;
  /// <summary>
  /// Filled from MasterServer.PollHostList when a HostListReceived event arrives, and replaced as a
  /// whole each time.
  /// </summary>
  List<HostData> hostList = new List<HostData>();
  /// <summary>
  /// Holds one entry per hostList entry, at the same index. OnHostListGUI and the listhost printout
  /// read it by position, so both lists must be rebuilt together.
  /// </summary>
  List<Ping> hostPing = new List<Ping>();
  public IList<HostData> hostDataList {
    get { return hostList.AsReadOnly(); }
  }
  /// <summary>
  /// Starting at minus refreshTime means Update sees more than refreshTime elapsed right after
  /// startup, so the first host list request is sent at once.
  /// </summary>
  float lastUpdateTime = -refreshTime;
  #endregion

  //--------------------//
  #region GUI
  static string address = defaultIp;
  /// <summary>
  /// Text shared by the open prompt's text field and the callback. Prompt resets it to the default
  /// value before showing the window.
  /// </summary>
  static string input;
  static string gameName = "New Game";

  Texture2D background;
  Rect windowRect = new Rect(10, 10, 300, 100);
  Matrix4x4 guiMatrix = Matrix4x4.identity;

  Action guiHandler;
  /// <summary>
  /// Does not draw anything itself. It stores a closure in guiHandler that OnGUI calls on every
  /// later GUI event until OK, Return, Cancel or Escape sets guiHandler to null. Only one prompt
  /// can be active because a new call overwrites the handler.
  /// </summary>
  void Prompt (string title, string defaultValue, Action<string> callback, Action customGui = null) {
    input = defaultValue;
    guiHandler = () => {
      windowRect = GUI.ModalWindow(0, windowRect, (id) => {
        GUILayout.Space(10);

        input = GUILayout.TextField(input);

        if (customGui != null)
          customGui();

        GUILayout.Space(10);

        GUILayout.BeginHorizontal();
        var keyUp = Event.current.type == EventType.KeyUp;
        // OK and Return give the typed text to the callback one frame later through CDaemon, after
        // guiHandler is already cleared. Cancel and Escape only close the window.
        if (GUILayout.Button("OK") || (keyUp && Event.current.keyCode == KeyCode.Return)) {
          guiHandler = null;
          if (callback != null)
            CDaemon.CallAfterOneFrame(() => callback(input));
        }
        GUILayout.Space(20);
        if (GUILayout.Button("Cancel") || (keyUp && Event.current.keyCode == KeyCode.Escape)) {
          guiHandler = null;
        }
        GUILayout.EndHorizontal();

        // The height is only valid after layout, so it is measured on Repaint. The window then
        // grows or shrinks to 20 pixels below the last control.
        if (Event.current.type == EventType.Repaint)
          windowRect.yMax = GUILayoutUtility.GetLastRect().yMax + 20;
      }, title);

      // The dimming texture is drawn in unscaled screen coordinates so it covers the whole screen
      // whatever guiMatrix scale is in use.
      GUI.matrix = Matrix4x4.identity;
      GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
    };
  }

  public Matrix4x4 GuiMatrix { get { return guiMatrix; } }
  #endregion

  //--------------------//
  #region Server-Client
  void Awake() {
    Instance = this;

    Network.natFacilitatorIP = "203.0.113.10";
    Network.natFacilitatorPort = 50005;

    Network.proxyIP = "203.0.113.10";
    Network.proxyPort = 10746;

    // A 1x1 black pixel at half alpha. It is stretched over the screen behind modal windows.
    background = new Texture2D(1, 1);
    background.SetPixel(0, 0, new Color(0, 0, 0, 0.5f));
    background.Apply();

    CommandLine.commandHandler += CommandHandler;
    CommandLine.logHandler += LogHandler;
  }

  public static bool debug = false;
  public static bool printHostList = false;
  /// <summary>
  /// Returns true when the first word is one of its commands and false otherwise. For "initserver
  /// Arena t", the game is named Arena and runs in PvP, because the flag matches true, 1 or t in
  /// any case. It uses 15 connections on port 25000. Only the second word becomes the name. For
  /// listhost, all remaining words are joined back into the requested game type.
  /// </summary>
  bool CommandHandler (string[] cmd) {
    var cl = cmd[0].ToLower();
    if (cl == "listhost") {
      printHostList = true;
      MasterServer.ClearHostList();
      MasterServer.RequestHostList(cmd.Length > 1 ? string.Join(" ", cmd.Skip(1).ToArray()) : gameType);
      Debug.Log("requesting host list...");
    } else if (cl == "initserver") {
      InitializeServer(
        cmd.Length > 1 ? cmd[1] : gameName,
        cmd.Length > 2 ? new[] { "true", "1", "t" }.Contains(cmd[2].ToLower()) : false,
        15, 25000);
    } else if (cl == "nettest") {
      Debug.Log(string.Format("NetworkController test {0}", (test = !test) ? "on" : "off"));
    } else if (cl == "netdebug") {
      Debug.Log(string.Format("NetworkController debug {0}", (debug = !debug) ? "on" : "off"));
    }
    else {
      return false;
    }
    return true;
  }

  void LogHandler (string logString, string stackTrace, LogType logType) {
    // A log line beginning with this text is turned into a NATPunchthroughFailed failure, one
    // frame later. That runs the same fallback chain as a real connection failure.
    if (logType == LogType.Log && logString.StartsWith("Receiving NAT punchthrough attempt from target")) {
      CDaemon.CallAfterOneFrame(() => OnFailedToConnect(NetworkConnectionError.NATPunchthroughFailed));
      return;
    }
  }

  void OnDestroy () {
    CommandLine.commandHandler -= CommandHandler;
    CommandLine.logHandler -= LogHandler;
    // Mirrors Awake and the server setup: unhooks the handlers, leaves the master server and the
    // network, and clears the singleton.
    MasterServer.UnregisterHost();
    MasterServer.ClearHostList();
    Network.Disconnect();
    Instance = null;
  }

  void Start () {
    var s = CommandLineUI.GuiScale;
    // Scales the test GUI uniformly. For example, a GuiScale of 2 draws every control at double
    // size from the top-left corner.
    guiMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(s, s, 1));
  }

  void Update () {
    // Refreshes the host list only while not connected, at most once every refreshTime seconds of
    // real time, so pausing time does not stop it.
    if (Network.peerType == NetworkPeerType.Disconnected && Time.realtimeSinceStartup - lastUpdateTime > refreshTime) {
      lastUpdateTime = Time.realtimeSinceStartup;
      MasterServer.ClearHostList();
      MasterServer.RequestHostList(gameType);
    }
  }

  public bool registerHost = true;
  public static bool detail;
  public static bool pvp = false;
  public bool connecting { get; set; }
  public static bool forceProxy = false;
  public static bool allowNat = false;
  /// <summary>
  /// Stores the name and mode in the static fields that the GUI and OnServerInitialized read later.
  /// </summary>
  public void InitializeServer(string gameName, bool pvp, int connections = 15, int port = 25000) {
    NetworkController.gameName = gameName;
    NetworkController.pvp = pvp;

    Network.useProxy = !Network.HavePublicAddress() || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
    // The proxy decision happens in two steps. First, useProxy becomes true when there is no
    // public address or the device is on carrier data. Then, inside the call, it is replaced by
    // allowNat && (that value || forceProxy). With allowNat false, the server always starts
    // without the proxy.
    Network.InitializeServer(connections, port, Network.useProxy = allowNat && (Network.useProxy || forceProxy));
    Debug.Log(string.Format("Initialize server named \"{0}\" in {1} mode", gameName, pvp ? "PvP" : "PvE"));
  }

  public void ConnectToServer(HostData hostData) {
    connecting = true;
    // Remembering the host lets OnFailedToConnect fall back to its GUID or proxy if this direct
    // connection fails.
    Network.Connect(lastHost = hostData);
  }

  /// <summary>
  /// Text that contains a dot is split at the colon. For example, "host.lan:7777" connects to
  /// host.lan on port 7777, and text without a colon uses defaultPort. Text without any dot makes
  /// no connection, but connecting is still set to true.
  /// </summary>
  public void ConnectToServer(string ip) {
    input = ip;
    connecting = true;
    address = input;
    if(address.Contains('.')) {
      var port = address.Contains(':') ? Convert.ToInt32(address.Split(':')[1]) : defaultPort;
      Network.Connect(address.Split(':')[0], port);
    }
  }

  void OnGUI() {
    // The whole built-in GUI appears only after the nettest command or the inspector turns test
    // on.
    if(!test) return;

    GUI.matrix = guiMatrix;

    if(Network.peerType == NetworkPeerType.Disconnected) {
      if(GUILayout.Button("Create a Game", GUILayout.Width(120)))
        Prompt("Enter your game name and type", gameName, (input) => {
          InitializeServer(input, pvp);
        }, () => {
          GUILayout.Space(5);

          GUILayout.BeginHorizontal();
          if (GUILayout.Toggle(!pvp, " PvE")) pvp = false;
          if (GUILayout.Toggle(pvp, " PvP")) pvp = true;
          GUILayout.EndHorizontal();
        });

      if(GUILayout.Button("Join a Game", GUILayout.Width(120))) {
        Prompt("Enter IP address or GUID", address, (input) => {
          address = input;

          // Input without a dot is taken as a GUID and connected through the NAT facilitator set
          // in Awake.
          if(address.Contains('.')) {
            var port = address.Contains(':') ? Convert.ToInt32(address.Split(':')[1]) : defaultPort;
            Network.Connect(address.Split(':')[0], port);
          }
          else {
            Network.Connect(address);
          }

          guiHandler = null;
        });
      }

      OnHostListGUI();
    }
    else {
      GUILayout.BeginHorizontal();
        if (GUILayout.Button("Exit", GUILayout.Width(100))) {
          MasterServer.UnregisterHost();
          Network.Disconnect();
        }
        if (GUILayout.Button(detail ? "<< Less" : "More >>", GUILayout.Width(100))) {
          detail = !detail;
        }
      GUILayout.EndHorizontal();

      if(detail) {
        GUILayout.BeginVertical("box");
          OnNetworkPlayerGUI(Network.player);
          foreach(var player in Network.connections) {
            OnNetworkPlayerGUI(player);
          }
        GUILayout.EndVertical();
      }
    }

    #region GUI Handler
    // Runs last so the modal window and its dimming overlay are drawn above the buttons and lists
    // drawn earlier in this pass.
    if (guiHandler != null)
      guiHandler();
    #endregion
  }

  void OnNetworkPlayerGUI(NetworkPlayer player) {
    GUILayout.BeginHorizontal();
      GUILayout.Space(5);
      GUILayout.Label(string.Format("{0}:{1}", player.ipAddress, player.port), GUILayout.Width(160));
      // The server and the local player show the GUID. Other peers, seen from a client, show their
      // external address and port instead.
      if(Network.isServer || player == Network.player)
        GUILayout.Label(string.Format("GUID: {0}", player.guid), GUILayout.Width(200));
      else
        GUILayout.Label(string.Format("{0}:{1}", player.externalIP, player.externalPort), GUILayout.Width(200));
      if (player == Network.player) {
        GUILayout.Label(Network.isServer ? "Server" : "Client", GUILayout.Width(60));
      }
      else {
        // Only rows for remote players show ping, and only the server gets a Kick button, which
        // closes the connection with a disconnect notice.
        GUILayout.Label(string.Format("{0} ms", Network.GetAveragePing(player)), GUILayout.Width(60));
        if (Network.isServer)
          if (GUILayout.Button("Kick", GUILayout.Width(60)))
            Network.CloseConnection(player, true);
      }
    GUILayout.EndHorizontal();
  }

  void OnHostListGUI() {
    if(hostList.Count == 0) return;
    GUILayout.BeginVertical("box");
    GUILayout.Space(5);
    int i = 0;
    foreach (var host in hostList) {
      // Relies on hostPing having the same order and length as hostList. Both are rebuilt in
      // OnMasterServerEvent.
      var ping = hostPing[i++];
      // The host comment is read as JSON with a pvp flag and a proxy string of the form ip:port.
      var pvp = CJsonValue.Parse(host.comment).Get<bool>("pvp");
      GUILayout.BeginHorizontal();
        GUILayout.Label(string.Format("<b>{0}</b> ({1})", host.gameName, pvp ? "PvP" : "PvE"));
        GUILayout.Space(10);
        GUILayout.FlexibleSpace();
        GUILayout.Label(string.Format("{0}/{1}", host.connectedPlayers, host.playerLimit), GUILayout.Width(50));
        GUILayout.Label(string.Format("{0}:{1}", host.ip[0], host.port), GUILayout.Width(160));
        // Shows a dash until the ping has finished, and "<1 ms" for a zero time.
        GUILayout.Label(ping.isDone ? (ping.time < 1 ? "<1 ms" : ping.time.ToString("# ms")) : "-", GUILayout.Width(50));
        var proxy = CJsonValue.Parse(host.comment).Get<string>("proxy").Split(':');
        bool norm = !Network.isServer && GUILayout.Button("Join", GUILayout.Width(60));
        // The Proxy button appears only when the proxy string splits into exactly two parts, a
        // host and a port.
        bool prox = !Network.isServer && proxy.Length == 2 && GUILayout.Button("Proxy", GUILayout.Width(60));
        if (norm || prox) {
          Network.useProxy = false;
          Debug.Log(string.Format("Connecting via {0}...", norm ? "HostData" : "proxy"));
          if(norm) ConnectToServer(host);
          else Network.Connect(proxy[0], Convert.ToInt32(proxy[1]), Network.proxyPassword);
          guiHandler = () => {
            // The number of dots cycles through 0 to 3 with whole seconds. For example, at 6.3
            // seconds, 6 mod 4 gives two dots.
            var ellipsis = string.Empty.PadLeft((int)Time.realtimeSinceStartup % 4, '.');
            GUI.ModalWindow(0, windowRect, (id) => {
              GUILayout.Label(string.Format("\tConnecting {0}", ellipsis));
              var ev = Event.current;
              if (GUILayout.Button("Cancel") || (ev.type == EventType.KeyUp && ev.keyCode == KeyCode.Escape)) {
                Network.Disconnect();
                guiHandler = null;
              }
              if (ev.type == EventType.Repaint)
                windowRect.yMax = GUILayoutUtility.GetLastRect().yMax + 20;
            }, string.Empty);
            GUI.matrix = Matrix4x4.identity;
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
          };
        }
      GUILayout.EndHorizontal();
      GUILayout.Space(5);
    }

    GUILayout.EndVertical();
  }
  #endregion

  //--------------------//
  #region Callbacks
  void OnServerInitialized(NetworkPlayer player) {
    // Closes the create-game prompt. The dictionary records the mode and, when the proxy is in
    // use, this player's ip:port, and an empty string otherwise.
    guiHandler = null;
    var serverData = new Dictionary<string, object>()
      { { "pvp", pvp }
      , { "proxy", string.Format(Network.useProxy ? "{0}:{1}" : string.Empty, player.ipAddress, player.port) }
      };
  }

  void OnConnectedToServer() {
    Debug.Log("Connected to server");
    guiHandler = null;
    lastHost = null;
    connecting = false;
  }

  /// <summary>
  /// Clears lastHost so a later failure does not retry against the old host.
  /// </summary>
  void OnDisconnectedFromServer(NetworkDisconnection info) {
    Debug.Log(string.Format("Disconnected from server: {0}", info));
    guiHandler = null;
    lastHost = null;
  }

  void OnPlayerDisconnected(NetworkPlayer player) {
    Debug.Log(string.Format("Clean up after player {0} disconnected", player));
    // Removes the buffered RPCs and network objects that belonged to the departed player.
    Network.RemoveRPCs(player);
    Network.DestroyPlayerObjects(player);
  }

  void OnFailedToConnect(NetworkConnectionError error) {
    Debug.Log(string.Format("NetworkConnectionError: {0}", error));
    // Retries in stages, using up one option each time. The first failure connects by GUID and
    // then empties it. The next failure uses the two-part proxy from the comment and then empties
    // the comment. A failure with neither option left, or with no remembered host, destroys this
    // object and loads MainPage.
    if (lastHost != null && error != NetworkConnectionError.NoError) {
      var proxy = new CJsonValue(lastHost.comment).Get<string>("proxy").Split(':');
      if(!string.IsNullOrEmpty(lastHost.guid)) {
        Debug.Log("Connecting via GUID (facilitator)...");
        Network.Connect(lastHost.guid);
        lastHost.guid = string.Empty;
      }
      else if (proxy.Length == 2) {
        Debug.Log("Connecting via proxy...");
        Network.Connect(proxy[0], Convert.ToInt32(proxy[1]), Network.proxyPassword);
        lastHost.comment = string.Empty;
      }
      else {
        lastHost = null;
        guiHandler = null;
        Destroy(gameObject);
        LoadingPage.m_bBlock = false;
        CommonData.LoadScene("MainPage");
      }
    }
    else {
      guiHandler = null;
      Destroy(gameObject);
      LoadingPage.m_bBlock = false;
      CommonData.LoadScene("MainPage");
    }
    connecting = false;
  }

  void OnFailedToConnectToMasterServer(NetworkConnectionError error) {
    Debug.Log(string.Format("MasterServer NetworkConnectionError: {0}", error));
  }

  void OnMasterServerEvent(MasterServerEvent msEvent) {
    if(debug)
      Debug.Log(string.Format("MasterServerEvent: {0}", msEvent));
    if (msEvent == MasterServerEvent.HostListReceived) {
      // Each ping starts here, so the list shows times once they arrive on later frames.
      hostList = MasterServer.PollHostList().ToList();
      hostPing.Clear();
      foreach (var host in hostList) {
        hostPing.Add(new Ping(host.ip[0]));
      }
      if (printHostList) {
        printHostList = false;
        // The printout is built later through CDaemon.DelayCall with 2, using the pings started
        // above. It polls the host list again and pairs each host with hostPing by position.
        CDaemon.DelayCall(2, () => {
          int i = 0;
          var ss = new System.Text.StringBuilder();
          foreach (var host in MasterServer.PollHostList()) {
            var ping = hostPing[i++];
            ss.AppendFormat(
              "<b>{0}</b> ({6}) {1}/{2} [{3}]:{4} {5}\n",
              host.gameName,
              host.connectedPlayers,
              host.playerLimit,
              string.Join(", ", host.ip),
              host.port,
              ping.isDone ? (ping.time < 1 ? "<1ms" : ping.time.ToString("#ms")) : "-",
              host.comment);
          }
          Debug.Log(ss.Length == 0 ? "No game hosts found" : ss.ToString());
        }, false);
      }
    }
  }
  #endregion
}
