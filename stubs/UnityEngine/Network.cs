// Stand-in for the Unity engine (UnityEngine): only the types and members the game calls.
namespace UnityEngine
{
    public class Network {}
    public class MasterServer {}
    public sealed class HostData {}
    public struct NetworkPlayer {}
    public struct NetworkViewID {}
    public struct NetworkMessageInfo {}
    public sealed class NetworkView : Behaviour {}
    public class BitStream {}
    public sealed class RPC : System.Attribute {}
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
    public enum NetworkConnectionError { NoError = 0 }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }
    public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
    public sealed class Ping {}
    public class AndroidJavaObject : System.IDisposable { public void Dispose() {} }
    public class AndroidJavaClass : AndroidJavaObject {}
    public static class Social {}
}
