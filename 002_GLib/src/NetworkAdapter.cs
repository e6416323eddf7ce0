/*
 * Tunnels Unity's built-in Network traffic over UDP through a relay at proxyIP:proxyPort, so peers
 * address each other by GUID. Each relay packet from a session starts with the sender's 16-byte
 * GUID. Data packets then carry the target's 16-byte GUID and the payload; one-byte control values
 * (1 to register, 0 to leave) follow the sender GUID instead. The server's ServerCallback and
 * PeerCallback move packets between the relay socket, one loopback socket per remote GUID in
 * peers, and the local Unity server. The client's ClientCallback bridges the relay and the local
 * Unity client connected to its own socket. Coroutines call Disconnect, which resets socket,
 * peers, GUID and peerType, once the Unity side stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Events;

public class NetworkAdapter: CDaemon<NetworkAdapter>
{
	/// <summary>
	/// Setter parses and normalizes the address. An unparsable value is logged and the previous
	/// address is kept.
	/// </summary>
	public static string proxyIP
	{
		get { return _proxyIP; }
		set 
		{ 
			try
			{
				_proxyIP = IPAddress.Parse(value).ToString();
			}
			catch (Exception e)
			{
				Debug.Log(string.Format("<color=red>{0}</color>", e.Message));
			}
		}
	}
	private static string _proxyIP = "203.0.113.10";
	
	
	public static int proxyPort = 50010;
	
	private static string loopbackIP = "127.0.0.1";
	
	/// <summary>
	/// Port of the local Unity peer: the server's listen port on the server, the Unity client's own
	/// port on the client. Packets are routed by comparing against it.
	/// </summary>
	private static int networkPort = 0;
	
	/// <summary>
	/// Created lazily by guid. Disconnect clears it, so each session gets a fresh GUID unless
	/// InitializeServer is given one.
	/// </summary>
	private static Guid? _guid = null;
	
	private static byte[] _guidBytes = null;
	
	/// <summary>
	/// Relay-facing socket of the current session. It is null when disconnected, and every callback
	/// checks that before using it.
	/// </summary>
	private static UdpClient socket = null;
	private static NetworkPeerType peerType = NetworkPeerType.Disconnected;
	
#region Client Server
	/// <summary>
	/// Uses a throwaway socket to send one framed packet addressed to a freshly made random GUID.
	/// </summary>
	public static void Test()
	{
		UdpClient socket = new UdpClient();
		byte[] rawBytes = Encoding.UTF8.GetBytes("hello");
		byte[] bytes = guidBytes.Concat(Guid.NewGuid().ToByteArray()).Concat(rawBytes).ToArray();
		socket.Send(bytes, bytes.Length, proxyIP, proxyPort);
	}
	
	/// <summary>
	/// Bare one-byte datagram with no GUID header.
	/// </summary>
	public static void Control(int code = 0)
	{
		UdpClient socket = new UdpClient();
		byte[] bytes = new byte[]{ (byte)code };
		socket.Send(bytes, bytes.Length, proxyIP, proxyPort);
	}
	
	public static void Disconnect()
	{
		// network
		Network.Disconnect();
		
		// server
		if (socket != null)
		{
			// Leave notice, made of own GUID plus 0, sent before the socket closes.
			byte[] bytes = guidBytes.Concat(new byte[]{ 0 }).ToArray();
			socket.Send(bytes, bytes.Length, proxyIP, proxyPort);
			
			socket.Close();
			socket = null;
		}
		
		// peers
		foreach (var item in peers)
			item.Value.Close();
		peers.Clear();
		
		// guid
		_guid = null;
		// Cleared together with _guid so the cached bytes cannot outlive the GUID they came from.
		_guidBytes = null;
		
		peerType = NetworkPeerType.Disconnected;
		Network.useProxy = false;
	}
	
	/// <summary>
	/// Binding to port 0 makes the OS choose a free port. The port is read and the socket closed,
	/// leaving the port for the caller to bind.
	/// </summary>
	public static int GetFreePort()
	{
		UdpClient udpClient = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
		int port = udpClient.GetPort();
		udpClient.Close();
		return port;
	}
	
#region Server
	public static void InitializeServer(int connections = 1, string customGuid = null)
	{
		// Runs first because it clears _guid. A custom GUID therefore has to be set afterwards; an
		// invalid one logs and returns before any socket opens.
		Disconnect();
		if (customGuid != null)
		{
			try
			{
				_guid = new Guid(customGuid);
			}
			catch (Exception e)
			{
				Debug.LogError(e.Message);
				return;
			}
		}
		
		socket = new UdpClient(0);
		socket.BeginReceive(ServerCallback, null);
		
		// networkPort is assigned inside the call. The Unity server listens on that separate port
		// and is reached only through the loopback peer sockets.
		Network.InitializeServer(connections, networkPort = GetFreePort(), false);
		
		Instance.StartCoroutine(ServerRoutine());
		
		Debug.Log("GUID: " + guid);
		// In the editor the GUID goes to the clipboard, where Connect(null) reads it.
		if (Application.isEditor)
			clipBoard = guid.ToString();
	}
	
	static IEnumerator ServerRoutine()
	{
		peerType = NetworkPeerType.Server;
		
		float timeToRefresh = 0f;
		const float interval = 5f;
		
		while (Network.isServer)
		{
			// keep register
			if (Time.realtimeSinceStartup > timeToRefresh)
			{
				// Re-registers with the relay every 5 s, by real time, for as long as the Unity
				// server runs.
				timeToRefresh = Time.realtimeSinceStartup + interval;
				
				byte[] bytes = guidBytes.Concat(new byte[]{ 1 }).ToArray();
				socket.Send(bytes, bytes.Length, proxyIP, proxyPort);
			}
			
			yield return null;
		}
		
		Disconnect();
	}
	
	private static void ServerCallback(IAsyncResult result)
	{
		if (socket == null)
			return;
		
		try
		{
			IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
			byte[] bytes = socket.EndReceive(result, ref endPoint);

			// from proxy
			if (IPAddress.IsLoopback(endPoint.Address))
			{
				var item = peers.FirstOrDefault(x => x.Value.GetPort() == endPoint.Port);
				if (item.Value != null)
				{
					bytes = guidBytes.Concat(item.Key.ToByteArray()).Concat(bytes).ToArray();
					socket.Send(bytes, bytes.Length, proxyIP, proxyPort);
				}
			}
			// other server's data
			else if (bytes.Length > 32 && IsFromProxy(endPoint))
			{
				Guid guid = new Guid(bytes.Take(16).ToArray());
				if (!peers.ContainsKey(guid))
				{
					// Each remote gets its own loopback socket, so the Unity server sees a
					// distinct source port per client.
					UdpClient client = new UdpClient(new IPEndPoint(IPAddress.Any, 0));
					peers[guid] = client;
					client.BeginReceive(PeerCallback, peers[guid]);
				}
				
				bytes = bytes.Skip(32).ToArray();
				socket.Send(bytes, bytes.Length, loopbackIP, peers[guid].GetPort());
			}
		}
		catch (Exception e)
		{
			//from Win 10 socket fix
			if (e is ObjectDisposedException)
				return;
			if (!(e is SocketException))
				Debug.LogException(e);
		}
		// Re-arms the receive. Disposed errors return early and end the loop.
		socket.BeginReceive(ServerCallback, result.AsyncState);
	}
#endregion 
	
#region Client
	public static void Connect(string serverGuid = null)
	{
		// Without a GUID in the editor, takes the one InitializeServer copied. A bad string is
		// logged instead of thrown.
		if (serverGuid == null && Application.isEditor)
			serverGuid = clipBoard;
		
		try
		{
			Connect(new Guid(serverGuid));
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
	}
	
	public static void Connect(Guid serverGuid)
	{
		Disconnect();
		
		int port = GetFreePort();
		socket = new UdpClient(port);
		// The Unity client connects to this socket over loopback. AsyncState carries the server
		// GUID bytes used as the target header.
		socket.BeginReceive(ClientCallback, serverGuid.ToByteArray());
		
		Network.Connect(loopbackIP, port);
		// The Unity client's own local port, used later as the loopback destination for relayed
		// data.
		networkPort = Network.player.port;
		
		Instance.StartCoroutine(ClientRoutine());
		
		Debug.Log("Server GUID: " + serverGuid);
		Debug.Log("Cleint GUID: " + guid);
	}
	
	static IEnumerator ClientRoutine()
	{
		peerType = NetworkPeerType.Connecting;
		// Waits up to 30 s; OnFailedToConnect ends the wait early. peerType becomes Client either
		// way, and if no connection was made the second loop exits at once and Disconnect runs.
		float timeout = Time.realtimeSinceStartup + 30f;
		while (!Network.isClient && peerType == NetworkPeerType.Connecting && Time.realtimeSinceStartup < timeout)
			yield return null;
		
		peerType = NetworkPeerType.Client;
		
		while (Network.isClient)
			yield return null;
		
		Disconnect();
	}
	
	private static void ClientCallback(IAsyncResult result)
	{
		if (socket == null)
			return;
		
		try
		{
			IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
			byte[] bytes = socket.EndReceive(result, ref endPoint);
			
			// from proxy
			if (IPAddress.IsLoopback(endPoint.Address))
			{
				// Header is own GUID, then the server GUID, then the Unity client's payload.
				bytes = guidBytes.Concat(result.AsyncState as byte[]).Concat(bytes).ToArray();
				socket.Send(bytes, bytes.Length, proxyIP, proxyPort);
			}
			// from server
			else if (IsFromProxy(endPoint))
			{
				// Drops the 32-byte header. A packet of 32 bytes or fewer becomes empty.
				bytes = bytes.Skip(32).ToArray();
				socket.Send(bytes, bytes.Length, loopbackIP, networkPort);
			}
		}
		catch (Exception e)
		{
			//from Win 10 socket fix
			if (e is ObjectDisposedException)
				return;
			if (!(e is SocketException))
				Debug.LogException(e);
		}
		socket.BeginReceive(ClientCallback, result.AsyncState);
	}
	
	void OnFailedToConnect(NetworkConnectionError error)
	{
		peerType = NetworkPeerType.Disconnected;
	}
#endregion
	
#region Peer
	/// <summary>
	/// Maps each remote GUID to its loopback socket. ServerCallback creates entries; Disconnect
	/// closes and clears them.
	/// </summary>
	static Dictionary<Guid, UdpClient> peers = new Dictionary<Guid, UdpClient>();
	
	private static void PeerCallback(IAsyncResult result)
	{
		// This local shadows the static relay socket, which is reached below as
		// NetworkAdapter.socket.
		UdpClient socket = result.AsyncState as UdpClient;
		if (socket == null)
			return;
		
		try
		{
			IPEndPoint endPoint = new IPEndPoint(IPAddress.Any, 0);
			byte[] bytes = socket.EndReceive(result, ref endPoint);

			// Traffic from the Unity server goes to the relay socket, which tags it with this
			// peer's GUID. Anything else came from the relay socket and goes to the Unity server.
			if (endPoint.Port == networkPort)
			{
				socket.Send(bytes, bytes.Length, loopbackIP, NetworkAdapter.socket.GetPort());
			}
			else
			{
				socket.Send(bytes, bytes.Length, loopbackIP, networkPort);
			}
		}
		catch (Exception e)
		{
			//from Win 10 socket fix
			if (e is ObjectDisposedException)
				return;
			if (!(e is SocketException))
				Debug.LogException(e);
		}
		socket.BeginReceive(PeerCallback, result.AsyncState);
	}
	
#endregion	
	
#endregion 
	
	#region Tools

	public static Guid guid
	{
		// Creates and caches a GUID on first read after startup or Disconnect.
		get { return _guid ?? (_guid = Guid.NewGuid()).Value; }
	}

	static byte[] guidBytes
	{
		get { return _guidBytes ?? (_guidBytes = guid.ToByteArray()); }
	}
	
	private static bool IsFromProxy(IPEndPoint endPoint)
	{
		IPAddress address;
		// Returns false when proxyIP itself does not parse.
		return IPAddress.TryParse(proxyIP, out address) && endPoint.Address.Equals(address);
	}
	
	/// <summary>
	/// Looks up GUIUtility.systemCopyBuffer through reflection, including non-public binding flags.
	/// </summary>
	static PropertyInfo clipBoardProperty = typeof(GUIUtility).GetProperty("systemCopyBuffer", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
	static string clipBoard
	{
		get { return clipBoardProperty.GetValue(null, null) as string; }
		set { clipBoardProperty.SetValue(null, value, null); }
	}
	#endregion Tools
	
	void OnApplicationQuit()
	{
		// Skips the leave notice and cleanup when no session is active.
		if (peerType != NetworkPeerType.Disconnected)
			Disconnect();
	}
}

public static class UdpClientExt
{
	public static int GetPort(this UdpClient udpClient)
	{
		IPEndPoint endPoint = udpClient.Client.LocalEndPoint as IPEndPoint;
		// Returns 0 when the socket has no local IP endpoint.
		return endPoint == null ? 0 : endPoint.Port;
	}
}
