// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    // Legacy networking with no peers: a server can be started (locally), connections never come.
    public class Network
    {
        static bool s_Server;
        static int s_Port;
        internal static int s_NextView;
        static readonly string s_Guid = (Environment.ProcessId * 7919L + 1000003L).ToString();

        public static bool isServer { get { return s_Server; } }
        /// <summary>
        /// Always false, since Connect never makes this process a client; in Unity it is true while
        /// connected to a server.
        /// </summary>
        public static bool isClient { get { return false; } }
        public static NetworkPeerType peerType { get { return s_Server ? NetworkPeerType.Server : NetworkPeerType.Disconnected; } }
        public static NetworkPlayer player { get { return new NetworkPlayer(s_Server ? 0 : -1, s_Port, s_Guid); } }
        /// <summary>
        /// Always empty because no peer ever connects; Unity lists the connected players here.
        /// </summary>
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
        public static double time { get { return Time.realtimeSinceStartup; } }
        public static bool useProxy { get; set; }
        public static string proxyIP { get; set; }
        public static int proxyPort { get; set; }
        public static string proxyPassword { get; set; }
        public static string natFacilitatorIP { get; set; }
        public static int natFacilitatorPort { get; set; }
        public static bool HavePublicAddress() { return false; }
        public static int GetAveragePing(NetworkPlayer player) { return -1; }

        /// <summary>
        /// No socket is opened and the connections and useNat arguments are ignored;
        /// OnServerInitialized is still sent on the next frame, by a one-shot frame handler that
        /// removes itself before it runs.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            s_Server = true; s_Port = listenPort;
            Action<float> once = null;
            once = dt => { EngineHost.FrameSystems -= once; if (s_Server) Broadcast("OnServerInitialized", player); };
            EngineHost.FrameSystems += once;
            return NetworkConnectionError.NoError;
        }
        /// <summary>
        /// Returns NoError but does nothing, so neither OnConnectedToServer nor OnFailedToConnect
        /// ever arrives, unlike Unity.
        /// </summary>
        public static NetworkConnectionError Connect(string IP, int remotePort) { return NetworkConnectionError.NoError; }
        public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return NetworkConnectionError.NoError; }
        public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.NoError; }
        public static NetworkConnectionError Connect(string GUID) { return NetworkConnectionError.NoError; }
        /// <summary>
        /// The timeout argument is ignored.
        /// </summary>
        public static void Disconnect(int timeout = 200)
        {
            if (!s_Server) return;
            s_Server = false; s_Port = 0;
            Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) {}
        public static void RemoveRPCs(NetworkPlayer player) {}
        public static void RemoveRPCs(NetworkViewID viewID) {}
        public static void DestroyPlayerObjects(NetworkPlayer player) {}
        public static void Destroy(NetworkViewID viewID)
        {
            NetworkView v = Object.FindObjectsOfType(typeof(NetworkView)).OfType<NetworkView>().FirstOrDefault(x => x.viewID == viewID);
            if (v != null) Object.Destroy(v.gameObject);
        }
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Object o = Object.Instantiate(prefab, position, rotation);
            GameObject go = o as GameObject;
            if (go != null)
            {
                NetworkView v = go.GetComponent<NetworkView>() ?? go.AddComponent<NetworkView>();
                v.m_ID = ++s_NextView; v.group = group;
            }
            return o;
        }

        // Network messages go to every object with scripts, whether their method takes the argument or nothing.
        static void Broadcast(string message, object arg)
        {
            foreach (GameObject go in Object.FindObjectsOfType(typeof(MonoBehaviour)).OfType<MonoBehaviour>().Select(mb => mb.gameObject).Distinct().ToList())
                if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
        // Runs the [RPC] method named on the script, with the arguments and a trailing NetworkMessageInfo if it takes one.
        internal static bool Invoke(MonoBehaviour mb, string name, object[] args, NetworkView view)
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || !m.IsDefined(typeof(RPC), true)) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    object[] a = ps.Length == args.Length ? args
                        : ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(NetworkMessageInfo) ? args.Concat(new object[] { new NetworkMessageInfo(player, time, view) }).ToArray() : null;
                    if (a == null) continue;
                    try { m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, a, null); } catch (Exception e) { Debug.LogException(e); }
                    return true;
                }
            return false;
        }
    }

    public class MasterServer
    {
        public static bool dedicatedServer { get; set; }
        public static void ClearHostList() {}
        /// <summary>
        /// Does nothing, so PollHostList stays empty and no HostListReceived event comes; Unity
        /// asks the master server for the list.
        /// </summary>
        public static void RequestHostList(string gameTypeName) {}
        public static HostData[] PollHostList() { return new HostData[0]; }
        public static void UnregisterHost() {}
    }

    public sealed class HostData
    {
        public bool useNat;
        public string gameType, gameName, comment, guid;
        public int connectedPlayers, playerLimit, port;
        public string[] ip;
        public bool passwordProtected;
    }

    public struct NetworkPlayer
    {
        readonly int m_Index;
        internal NetworkPlayer(int index, int port, string guid) { m_Index = index; this.port = port; this.guid = guid; }
        /// <summary>
        /// Always the loopback address; Unity gives the peer's real address.
        /// </summary>
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get; private set; }
        public string guid { get; private set; }
        public string externalIP { get { return ipAddress; } }
        public int externalPort { get { return port; } }
        public override string ToString() { return m_Index.ToString(); }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.m_Index == b.m_Index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.m_Index != b.m_Index; }
        public override bool Equals(object o) { return o is NetworkPlayer && this == (NetworkPlayer)o; }
        public override int GetHashCode() { return m_Index; }
    }

    public struct NetworkViewID
    {
        internal int m_ID;
        public static bool operator ==(NetworkViewID a, NetworkViewID b) { return a.m_ID == b.m_ID; }
        public static bool operator !=(NetworkViewID a, NetworkViewID b) { return a.m_ID != b.m_ID; }
        public override bool Equals(object o) { return o is NetworkViewID && this == (NetworkViewID)o; }
        public override int GetHashCode() { return m_ID; }
        public override string ToString() { return "AllocatedID: " + m_ID; }
    }

    public struct NetworkMessageInfo
    {
        internal NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView view) { this.sender = sender; this.timestamp = timestamp; networkView = view; }
        public NetworkPlayer sender { get; private set; }
        public double timestamp { get; private set; }
        public NetworkView networkView { get; private set; }
    }

    // RPCs to All/Server run the local [RPC] method when this peer is the server; nothing reaches other peers.
    public sealed class NetworkView : Behaviour
    {
        internal int m_ID;
        public Component observed { get; set; }
        public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
        public int group { get; set; }
        /// <summary>
        /// Always true, even where Unity would report the view as owned by another peer.
        /// </summary>
        public bool isMine { get { return true; } }
        public NetworkViewID viewID { get { if (m_ID == 0) m_ID = ++Network.s_NextView; return new NetworkViewID { m_ID = m_ID }; } }
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            // Others and OthersBuffered run nowhere. Buffered calls are not kept for players who
            // join later, and a peer that is not a server runs nothing at all.
            if (Network.isServer && (mode == RPCMode.All || mode == RPCMode.AllBuffered || mode == RPCMode.Server)) RunLocal(name, args);
        }
        public void RPC(string name, NetworkPlayer target, params object[] args) { if (Network.isServer && target == Network.player) RunLocal(name, args); }
        void RunLocal(string name, object[] args)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                if (Network.Invoke(mb, name, args ?? new object[0], this)) return;
        }
    }

    public class BitStream
    {
        /// <summary>
        /// Always in writing mode, and every Serialize leaves the value untouched, so nothing is
        /// sent or received; in Unity the stream reads on receiving peers.
        /// </summary>
        public bool isWriting { get { return true; } }
        public bool isReading { get { return false; } }
        public void Serialize(ref bool value) {}
        public void Serialize(ref int value) {}
        public void Serialize(ref float value) {}
        public void Serialize(ref Vector3 value) {}
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute {}
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
    public enum NetworkConnectionError { NoError = 0, NATPunchthroughFailed = 73 }
    public enum NetworkDisconnection { Disconnected = 19 }
    public enum MasterServerEvent { HostListReceived = 4 }
    public enum NetworkStateSynchronization { ReliableDeltaCompressed = 1, Unreliable = 2 }

    public sealed class Ping
    {
        public Ping(string address) { ip = address; }
        public string ip { get; private set; }
        /// <summary>
        /// Finishes at once with a time of 0 instead of measuring a round trip to the address.
        /// </summary>
        public bool isDone { get { return true; } }
        public int time { get { return 0; } }
    }

    // Java bridge with no Java: every call is recorded and answered with the type's default
    // (an object-typed answer is a new bridge object named after the call, so call chains go on).
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<string> Host_Calls = new List<string>();
        public static event Action<string, string, object[]> Host_OnCall;
        static int s_Raw;
        protected readonly string m_Class;
        readonly IntPtr m_Raw = new IntPtr(++s_Raw);

        public AndroidJavaObject(string className, params object[] args) : this(className) { Record(className, "<init>", args); }
        protected AndroidJavaObject(string className) { m_Class = className; }

        protected static void Record(string cls, string method, object[] args)
        {
            args = args ?? new object[0];
            string s = cls + "." + method + "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")";
            Host_Calls.Add(s);
            Console.WriteLine("[Java] " + s);
            if (Host_OnCall != null) Host_OnCall(cls, method, args);
            global::JavaServices.Answer(cls, method, args);
        }
        protected static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
            return typeof(T) == typeof(string) ? (T)(object)string.Empty : default(T);
        }

        public void Call(string methodName, params object[] args) { Record(m_Class, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Record(m_Class, methodName, args); return Answer<T>(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { Record(m_Class, methodName, args); return Answer<T>(methodName); }
        public T GetStatic<T>(string fieldName) { Record(m_Class, fieldName, null); return Answer<T>(fieldName); }
        public void Set<T>(string fieldName, T val) { Record(m_Class, fieldName + "=", new object[] { val }); }
        public IntPtr GetRawObject() { return m_Raw; }
        /// <summary>
        /// Releases nothing, since no Java reference is held.
        /// </summary>
        public void Dispose() {}
    }
    public class AndroidJavaClass : AndroidJavaObject { public AndroidJavaClass(string className) : base(className) {} }

    // Forwards to Active; the default local platform authenticates one local user and keeps what is reported.
    public static class Social
    {
        public static readonly Dictionary<string, double> Host_Achievements = new Dictionary<string, double>();
        public static readonly Dictionary<string, long> Host_Scores = new Dictionary<string, long>();
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}
