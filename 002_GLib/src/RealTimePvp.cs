/*
 * Runs a LAN lobby over UDP broadcast on top of Unity networking. A host that calls JoinLobby with
 * a guestJoinRoom callback starts a server and advertises it, answering matching discovery queries
 * with its HostData as JSON. Every lobby member broadcasts queries every five seconds and records
 * the replies in roomList, which RoomList filters by age. JoinRoom connects to a chosen room,
 * sends a join request through PvpController remote messages and waits up to 30 seconds for the
 * host's answer. The static manualMatch flag drives the loops: discovery runs while it is true,
 * and closing the advertisement clears it.
 */
using System.Linq;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class RealTimePvp : CDaemon<RealTimePvp>
{
    public static bool udpMatch = true;
    public static bool manualMatch = false;
    public static bool deathmatch = true;

    /// <summary>
    /// Ends the advertising loop when set; reset on each JoinLobby.
    /// </summary>
    public static bool opponentEntered = false;

    public static CPvpEntry player;

    /// <summary>
    /// Discovery query text; a host replies only when the received text equals the prefix plus this
    /// text.
    /// </summary>
    static string udpMagicWord = string.Format("Is there any {0} PVP server?", @"com.qualeza.iDevK1");

    /// <summary>
    /// Queries go to loopback unless this is changed, which limits discovery to the same machine.
    /// </summary>
    public static IPAddress udpBroadcastAddress = IPAddress.Loopback;

    static string hostOption;

    /// <summary>
    /// Tags queries by mode, so lobbies with different flags ignore each other; deathmatch with
    /// search gives "[Deathmatch][Search] ".
    /// </summary>
    static string prefix { get { return string.Format("{0}{1} ", deathmatch ? "[Deathmatch]" : string.Empty, manualMatch ? "[Search]" : string.Empty); } }

    /// <summary>
    /// Read when sockets are opened; JoinLobby sets manualMatch first, so lobby sockets use 8888.
    /// </summary>
    static int udpPort { get { return manualMatch ? 8888 : 8889; } }

    static Dictionary<string, Room> roomList;

    Action<string, NetworkMessageInfo> lobbyMsgHandler;

    public static Dictionary<string, Room> RoomList
    {
        get
        {
            float now = Time.realtimeSinceStartup;
            // Returns a new dictionary holding only rooms heard from within the last 10 seconds.
            return roomList.Where(x => (now - x.Value.updatedTime) < 10f).ToDictionary(x => x.Key, y => y.Value);
        }
    }

    void Reset()
    {
        manualMatch = false;
        deathmatch = true;

        hostOption = null;

        player = null;
    }

    void Awake()
    {
        roomList = new Dictionary<string, Room>();
        Reset();
    }

    public void JoinLobby(Action<CPvpEntry, Action<bool>> guestJoinRoom = null)
    {
        // Repeat calls are ignored while a search is running.
        if (manualMatch)
            return;

        manualMatch = true;
        opponentEntered = false;
        roomList.Clear();

        player = player ?? new CPvpEntry();
        player.LoadFormPlayerPrefs();

        LoadPvpController();

        if (guestJoinRoom != null)
        {
            // The previous handler is removed so join requests are not handled twice.
            if (lobbyMsgHandler != null)
                PvpController.Instance.remoteMessageHandler -= lobbyMsgHandler;

            lobbyMsgHandler = (json, networkMessageInfo) =>
            {
                var node = CJsonValue.Parse(json);

                // Only the server handles join requests, passing the guest's entry and a callback
                // that sends the accept or reject back to the sender.
                if (Network.isServer && node.Get<bool>("requestToJoinRoom"))
                {
                    var questJson = MiniJSON.Json.Serialize(node.Get("quest"));
                    guestJoinRoom(new CPvpEntry().FromJson(questJson), accept => {
                        var responseMessage = new Dictionary<string, object>
                        {
                            { "responseToJoinRoom", accept },
                        };
                        PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(responseMessage), networkMessageInfo.sender);
                    });
                }
            };
            PvpController.Instance.remoteMessageHandler += lobbyMsgHandler;


            NetworkController.Instance.registerHost = false;
            // The server allows one connection on a free port.
            NetworkController.Instance.InitializeServer(player.m_sName, true , 1, NetworkAdapter.GetFreePort());
            // When advertising stops, manualMatch is cleared, which also ends the discovery loops.
            StartCoroutine(UdpAdvertising(() => { manualMatch = false; }));
        }

        StartCoroutine(UdpPersistDiscovery(OnFoundRoom));

        // Editor and desktop builds also query the port advertising falls back to, so two
        // instances on one machine can find each other.
        if (Application.isEditor || !Application.isMobilePlatform)
            StartCoroutine(UdpPersistDiscovery(OnFoundRoom, udpPort + 10));
    }

    void OnFoundRoom(HostData hostData)
    {
        // The host's own advertisement is not listed.
        if (Network.player.guid == hostData.guid)
            return;

        // Keyed by guid, so a repeated reply replaces the earlier entry.
        roomList[hostData.guid] = new Room(hostData);
    }

    public void JoinRoom(string roomId, Action<bool> result)
    {
        // A null id is swapped for a string key because Dictionary.ContainsKey throws on null.
        roomId = roomId ?? "null";

        if (!roomList.ContainsKey(roomId))
        {
            Debug.Log(string.Format("Room [{0}] not found", roomId));
            return;
        }

        var room = roomList[roomId];
        // Clearing manualMatch stops discovery once a room is chosen.
        manualMatch = false;

        NetworkController.Instance.ConnectToServer(room.hostData);
        StartCoroutine(_JoinRoom(result));
    }

    IEnumerator _JoinRoom(Action<bool> result)
    {
        // If the controller disappears during connection, the coroutine ends without calling
        // result.
        while (NetworkController.Instance && NetworkController.Instance.connecting)
            yield return null;

        if (!NetworkController.Instance)
            yield break;

        var msg = new Dictionary<string, object>
        {
            { "requestToJoinRoom", true },
            { "quest", MiniJSON.Json.Deserialize(player.ToJson()) },
        };

        // The deadline uses unscaled time, so time scaling does not stretch the 30 seconds.
        float expirtedTime = Time.unscaledTime + 30f;
        bool responded = false;

        PvpController.Instance.SendRemoteMessage(MiniJSON.Json.Serialize(msg), RPCMode.Server);

        // Any remote message counts as a response, but result is called only for one holding
        // responseToJoinRoom.
        var remoteMsgHandler = new Action<string, NetworkMessageInfo>((json, networkMessageInfo) =>
        {
            responded = true;

            var node = CJsonValue.Parse(json);

            if (node.Contains("responseToJoinRoom") && result != null)
                result(node.Get<bool>("responseToJoinRoom"));
        });

        PvpController.Instance.remoteMessageHandler += remoteMsgHandler;

        while (!responded)
        {
            // On timeout or a lost connection, it disconnects and reports false.
            if (Time.unscaledTime > expirtedTime || !Network.isClient)
            {
                Network.Disconnect();
                if (result != null)
                    result(false);
                break;
            }

            yield return null;
        }

        // The handler stays registered until the client connection ends.
        while (Network.isClient) { yield return null; }

        if(PvpController.Instance)
            PvpController.Instance.remoteMessageHandler -= remoteMsgHandler;
    }

    static IEnumerator UdpAdvertising(Action onClose = null)
    {
        // Built once when advertising starts, so counts and player data are a snapshot from that
        // moment.
        var hostData = new HostData
        {
            comment = MiniJSON.Json.Serialize(new Dictionary<string, object>
            {
                { "pvp", false },
                { "option", MiniJSON.Json.Deserialize(hostOption) },
                { "player", player == null ? null : MiniJSON.Json.Deserialize(player.ToJson()) },
            }),
            connectedPlayers = Network.connections.Length + (MasterServer.dedicatedServer ? 0 : 1),
            gameName = player.m_sName,
            gameType = NetworkController.gameType,
            guid = Network.player.guid,
            ip = new[] { Network.player.ipAddress },
            passwordProtected = false,
            playerLimit = 2,
            port = Network.player.port,
            useNat = false
        };

        var magicWord = prefix + udpMagicWord;

        UdpClient udpServer = null;

        try
        {
            udpServer = new UdpClient(udpPort);
        }
        catch (SocketException ex)   //  "Only one usage of each socket address is normally permitted"
        {
            if (Application.isEditor || !Application.isMobilePlatform)
                udpServer = new UdpClient(udpPort + 10);
            else
                throw ex;
        }

        // The reply is encoded once and reused for every query.
        var responseData = Encoding.UTF8.GetBytes(HostDataHelper.ToJson(hostData));
        while (Network.isServer && !opponentEntered)
        {
            // Each pass arms one async receive, then polls every frame until the callback fills
            // the buffer or the server stops.
            IPEndPoint clientEndPoint = new IPEndPoint(IPAddress.Any, 0);
            byte[] clientRequestData = null;
            
            udpServer.BeginReceive(result =>
            {
                try
                {
                    clientRequestData = udpServer.EndReceive(result, ref clientEndPoint);
                }
                catch (ObjectDisposedException) { }
                // A reset reported after a reply to a closed port only re-arms the receive.
                catch (SocketException) { clientRequestData = new byte[0]; }

            }, null);

            while (clientRequestData == null && (Network.isServer && !opponentEntered))
                yield return null;

            // The empty array left by a reset never matches the query, so the loop only re-arms.
            if (clientRequestData != null)
            {
                string clientRequest = Encoding.UTF8.GetString(clientRequestData);

                if(!manualMatch)
                Debug.Log(string.Format("[UDP Client] {0} => {1}", clientEndPoint, clientRequest));

                if (clientRequest == magicWord)
                {
                    udpServer.Send(responseData, responseData.Length, clientEndPoint);
                }
            }
        }

        // Closing the socket ends a pending receive with ObjectDisposedException, which the
        // callback ignores.
        udpServer.Close();

        if (onClose != null)
            onClose();
    }

    static IEnumerator UdpPersistDiscovery(Action<HostData> onDiscoveryResult, int port = 0)
    {
        port = port > 0 ? port : udpPort;
        var socket = new UdpClient();
        var sendData = Encoding.UTF8.GetBytes(prefix + udpMagicWord);
        // nextInterval starts at zero, so the first query goes out at once and later ones every 5
        // seconds.
        var interval = 5f;
        var nextInterval = 0f;

        // Sending runs separately from receiving and stops when manualMatch turns false.
        CDaemon.WhileCall(
            () => manualMatch,
            () =>
            {
                if (Time.realtimeSinceStartup > nextInterval)
                {
                    nextInterval = Time.realtimeSinceStartup + interval;
                    socket.Send(sendData, sendData.Length, new IPEndPoint(udpBroadcastAddress, port));
                }
            }
        );

        while (manualMatch)
        {
            byte[] recvData = null;
            IPEndPoint serverEndPoint = new IPEndPoint(IPAddress.Any, 0);

            socket.BeginReceive(result =>
            {
                try
                {
                    recvData = socket.EndReceive(result, ref serverEndPoint);
                }
                catch (ObjectDisposedException) { }
                // A reset reported after a query to a closed port only re-arms the receive.
                catch (SocketException) { recvData = new byte[0]; }
            }, null);
            
            while (recvData == null && manualMatch)
                yield return null;

            // Empty arrays from a reset are skipped.
            if (recvData != null && recvData.Length > 0)
            {
                var recvText = Encoding.UTF8.GetString(recvData);
                var hostData = HostDataHelper.JsonToHostData(recvText);

                if (onDiscoveryResult != null)
                    onDiscoveryResult(hostData);
            }
        }

        socket.Close();
    }

    void LoadPvpController() {

        if (!PvpController.Instance)
        {
            // Creates one holder carrying both controllers when no PvpController exists yet.
            var go = new GameObject("PvpController", typeof(NetworkController), typeof(PvpController));
            go.tag = "PvpSyncObj";
        }
    }
}
