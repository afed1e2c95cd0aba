// Stand-in for Lidgren.Network, which no package registry here serves. It holds only the members
// that the game's NetworkingServer and NetworkingClient call, and hands the real UDP work
// (connections, delivery, discovery) on to LiteNetLib.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using LiteNetLib;
using LiteNetLib.Utils;

namespace Lidgren
{
}

namespace Lidgren.Network
{
	public enum NetIncomingMessageType { Data, StatusChanged, DebugMessage, DiscoveryRequest, DiscoveryResponse }

	public enum NetPeerStatus { NotRunning, Running }

	public enum NetConnectionStatus { None, InitiatedConnect, Connected, Disconnecting, Disconnected }

	public enum NetDeliveryMethod { Unreliable, UnreliableSequenced, ReliableUnordered, ReliableSequenced, ReliableOrdered }

	public class NetPeerConfiguration
	{
		public string AppIdentifier;
		public int Port;
		internal HashSet<NetIncomingMessageType> enabled = new HashSet<NetIncomingMessageType>
		{
			NetIncomingMessageType.Data, NetIncomingMessageType.StatusChanged, NetIncomingMessageType.DiscoveryResponse
		};

		public NetPeerConfiguration(string appIdentifier)
		{
			AppIdentifier = appIdentifier;
		}

		public void EnableMessageType(NetIncomingMessageType type)
		{
			enabled.Add(type);
		}
	}

	public class NetConnection
	{
		internal LiteNetLib.NetPeer peer;

		public IPEndPoint RemoteEndPoint => peer;
		public long RemoteUniqueIdentifier { get; internal set; }

		public NetConnectionStatus Status
		{
			get
			{
				switch (peer.ConnectionState)
				{
					case ConnectionState.Outgoing: return NetConnectionStatus.InitiatedConnect;
					case ConnectionState.Connected: return NetConnectionStatus.Connected;
					case ConnectionState.ShutdownRequested: return NetConnectionStatus.Disconnecting;
					default: return NetConnectionStatus.Disconnected;
				}
			}
		}
	}

	public class NetOutgoingMessage
	{
		internal MemoryStream stream = new MemoryStream();

		public void Write(byte[] source)
		{
			stream.Write(source, 0, source.Length);
		}

		public void Write(string source)
		{
			new BinaryWriter(stream, Encoding.UTF8).Write(source);
		}
	}

	public class NetIncomingMessage
	{
		BinaryReader reader;

		internal NetIncomingMessage(NetIncomingMessageType type, byte[] data, IPEndPoint sender, NetConnection connection)
		{
			MessageType = type;
			LengthBytes = data.Length;
			reader = new BinaryReader(new MemoryStream(data), Encoding.UTF8);
			SenderEndPoint = sender;
			SenderConnection = connection;
		}

		public NetIncomingMessageType MessageType { get; }
		public int LengthBytes { get; }
		public IPEndPoint SenderEndPoint { get; }
		public NetConnection SenderConnection { get; }

		public byte[] ReadBytes(int numberOfBytes)
		{
			return reader.ReadBytes(numberOfBytes);
		}

		public string ReadString()
		{
			return reader.ReadString();
		}
	}

	/// <summary>
	/// One LiteNetLib manager. Its events are queued as incoming messages and read one at a time.
	/// Connections carry the app id and the connecting peer's unique id; discovery travels as
	/// unconnected messages whose first byte tells a request (0) from a response (1).
	/// </summary>
	public class NetPeer
	{
		protected NetPeerConfiguration config;
		protected NetManager manager;
		Queue<NetIncomingMessage> incoming = new Queue<NetIncomingMessage>();
		Dictionary<LiteNetLib.NetPeer, NetConnection> connections = new Dictionary<LiteNetLib.NetPeer, NetConnection>(ReferenceEqualityComparer.Instance);
		protected long uniqueIdentifier = Random.Shared.NextInt64(1, long.MaxValue);

		public NetPeer(NetPeerConfiguration configuration)
		{
			config = configuration;
			EventBasedNetListener listener = new EventBasedNetListener();
			listener.ConnectionRequestEvent += request =>
			{
				NetDataReader data = request.Data;
				if (data.TryGetString(out string appId) && appId == config.AppIdentifier && data.TryGetLong(out long id))
				{
					connection(request.Accept()).RemoteUniqueIdentifier = id;
				}
				else
				{
					request.Reject();
				}
			};
			listener.PeerConnectedEvent += peer => queue(NetIncomingMessageType.StatusChanged, new byte[0], peer, connection(peer));
			listener.PeerDisconnectedEvent += (peer, info) =>
			{
				queue(NetIncomingMessageType.StatusChanged, new byte[0], peer, connection(peer));
				connections.Remove(peer);
			};
			listener.NetworkReceiveEvent += (peer, reader, channel, method) =>
				queue(NetIncomingMessageType.Data, reader.GetRemainingBytes(), peer, connection(peer));
			listener.NetworkReceiveUnconnectedEvent += (endPoint, reader, type) =>
			{
				if (reader.AvailableBytes > 0)
				{
					byte kind = reader.GetByte();
					queue(kind == 0 ? NetIncomingMessageType.DiscoveryRequest : NetIncomingMessageType.DiscoveryResponse,
						reader.GetRemainingBytes(), endPoint, null);
				}
			};
			manager = new NetManager(listener) { UnconnectedMessagesEnabled = true, BroadcastReceiveEnabled = true, IPv6Enabled = false };
		}

		protected NetConnection connection(LiteNetLib.NetPeer peer)
		{
			if (!connections.TryGetValue(peer, out NetConnection found))
			{
				found = new NetConnection { peer = peer };
				connections[peer] = found;
			}
			return found;
		}

		void queue(NetIncomingMessageType type, byte[] data, IPEndPoint sender, NetConnection from)
		{
			if (config.enabled.Contains(type))
			{
				incoming.Enqueue(new NetIncomingMessage(type, data, sender, from));
			}
		}

		public NetPeerStatus Status => manager.IsRunning ? NetPeerStatus.Running : NetPeerStatus.NotRunning;

		public void Start()
		{
			if (!manager.IsRunning)
			{
				manager.Start(config.Port);
			}
		}

		/// <summary>
		/// This stub ignores the bye text, whereas Lidgren sends it to each connected peer as the
		/// reason for disconnecting.
		/// </summary>
		public void Shutdown(string bye)
		{
			manager.Stop(true);
			manager.PollEvents();
			connections.Clear();
		}

		public List<NetConnection> Connections
		{
			get
			{
				// Network events are handled only inside PollEvents, called here and in
				// ReadMessage. Lidgren instead works the socket on its own network thread.
				manager.PollEvents();
				return connections.Values.Where(c => c.Status == NetConnectionStatus.Connected).ToList();
			}
		}

		public int ConnectionsCount => Connections.Count;

		public NetOutgoingMessage CreateMessage()
		{
			return new NetOutgoingMessage();
		}

		/// <summary>
		/// Returns the next queued message, or null when none is waiting.
		/// </summary>
		public NetIncomingMessage ReadMessage()
		{
			manager.PollEvents();
			return incoming.Count > 0 ? incoming.Dequeue() : null;
		}

		protected void send(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method)
		{
			DeliveryMethod delivery = method switch
			{
				NetDeliveryMethod.Unreliable => DeliveryMethod.Unreliable,
				NetDeliveryMethod.UnreliableSequenced => DeliveryMethod.Sequenced,
				NetDeliveryMethod.ReliableUnordered => DeliveryMethod.ReliableUnordered,
				NetDeliveryMethod.ReliableSequenced => DeliveryMethod.ReliableSequenced,
				_ => DeliveryMethod.ReliableOrdered
			};
			recipient.peer.Send(msg.stream.ToArray(), delivery);
		}

		protected void sendUnconnected(byte kind, NetOutgoingMessage msg, IPEndPoint recipient)
		{
			manager.SendUnconnectedMessage(new[] { kind }.Concat(msg.stream.ToArray()).ToArray(), recipient);
		}
	}

	public class NetServer : NetPeer
	{
		public NetServer(NetPeerConfiguration configuration) : base(configuration)
		{
		}

		public void SendMessage(NetOutgoingMessage msg, NetConnection recipient, NetDeliveryMethod method)
		{
			send(msg, recipient, method);
		}

		public void SendDiscoveryResponse(NetOutgoingMessage msg, IPEndPoint recipient)
		{
			sendUnconnected(1, msg, recipient);
		}
	}

	public class NetClient : NetPeer
	{
		public NetClient(NetPeerConfiguration configuration) : base(configuration)
		{
		}

		public NetConnection ServerConnection => Connections.FirstOrDefault();

		public NetConnectionStatus ConnectionStatus => ServerConnection?.Status ?? NetConnectionStatus.Disconnected;

		public NetConnection Connect(string host, int port)
		{
			NetDataWriter hail = new NetDataWriter();
			hail.Put(config.AppIdentifier);
			hail.Put(uniqueIdentifier);
			return connection(manager.Connect(host, port, hail));
		}

		public void Disconnect(string bye)
		{
			// This stub ignores the bye text, whereas Lidgren sends it to the server.
			manager.DisconnectAll();
		}

		public void SendMessage(NetOutgoingMessage msg, NetDeliveryMethod method)
		{
			if (ServerConnection != null)
			{
				send(msg, ServerConnection, method);
			}
		}

		/// <summary>
		/// Asks every server on this machine: the loopback broadcast address on the given port.
		/// </summary>
		public void DiscoverLocalPeers(int serverPort)
		{
			// This stub reaches only servers on this machine, whereas Lidgren sends discovery to
			// the broadcast address in its configuration.
			sendUnconnected(0, new NetOutgoingMessage(), new IPEndPoint(IPAddress.Parse("127.255.255.255"), serverPort));
		}
	}
}
