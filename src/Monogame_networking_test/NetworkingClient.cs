/*
 * Runs the Lidgren client side of the game. It connects to a server, sends the local player's
 * state at a throttled rate, and mirrors other players from the packets it gets back. update runs
 * each frame: it handles the F2 and F3 keys, pulls at most one queued message through receiveData,
 * and passes player updates to the matching entry in remotePlayers, adding an entry for an unknown
 * ID. Discovery replies fill serversFound, which draw lists beside the connection status. init
 * must run before connect, update, sendPacket or draw, since they all use the NetClient it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using The_Mining_Colony_21.Edit_classes;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Framework;
using The_Mining_Colony_21.Sprite_classes;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Networking_classes;
using The_Mining_Colony_21.Networking_classes;
using Monogame_networking_test.Map_classes;
using System.Xml.Serialization;

namespace Monogame_networking_test
{
	public class NetworkingClient
	{

		// networking
		NetClient client;
		/// <summary>
		/// comInterval is the least gap, in milliseconds, between two sends by sendPacket;
		/// serverPort is both the port connect dials and the port discovery probes.
		/// </summary>
		public int comInterval = 100; public int serverPort = 12345;

		// remote players
		public PlayerCollection remotePlayers = new PlayerCollection();

		/// <summary>
		/// Holds the sender address and name string of each DiscoveryResponse, and is emptied
		/// before each new search; XmlIgnore keeps it out of XML serialization.
		/// </summary>
		[XmlIgnore] public List<(IPAddress addr, string name)> serversFound = new List<(IPAddress addr, string name)>();

		public LargeTextBox textbox = new LargeTextBox("Tom", new Vector2(400, 50));

		SpriteFont infoFont;
		public void init(int _serverPort)
		{
			// The application identifier must match the server's, or Lidgren will not join the two
			// peers.
			NetPeerConfiguration config = new NetPeerConfiguration("MiningColony");
			
			client = new NetClient(config);
			serverPort = _serverPort;
			client.Start();
		}

		public void connect(string ip = "")
		{
			// An empty address, as the F2 key and the game's startup both pass, means the server
			// on this machine.
			if (ip=="")
			{
				ip = "127.0.0.1";
			}
			client.Connect(ip, serverPort);
		}

		public void disconnect()
		{
			client.Disconnect("bye");
		}

		public void loadContent(ContentManager content)
		{
			infoFont = content.Load<SpriteFont>("infoFont");
			// define player in c# code (has to go into client player at loading)
			remotePlayers.templatePlayer.sprite.spriteSheetName = "gfx/player_with_armour";
			remotePlayers.templatePlayer.sprite.spriteSheetWidth = 5;
			remotePlayers.templatePlayer.sprite.spriteSheetHeight = 1;
			remotePlayers.templatePlayer.sprite.tintColor = Color.Red;

			remotePlayers.templatePlayer.sprite.location.X = 400;

			remotePlayers.templatePlayer.sndWalkName = "sfx/step_cloth1";
			remotePlayers.templatePlayer.sndWalkPitch = 1.0f;
			remotePlayers.templatePlayer.sndRunName = "sfx/step_cloth2";
			remotePlayers.templatePlayer.sndHurtName = "sfx/sndPlayerHurt";
			remotePlayers.templatePlayer.sndDiesName = "sfx/sndPlayerDies";

			remotePlayers.loadContent(content);
		}

		public void update(KeyboardState keyboardState, KeyboardState lastKeyboardState, GameTime gameTime)
		{
			if (client != null)
			{
				// While connected, F2 only disconnects, and the F3 search is offered only when
				// there is no connection.
				if (client.ConnectionsCount > 0)
				{
					// A key acts once, on the frame it goes down, because lastKeyboardState holds
					// the previous frame's state.
					if (keyboardState.IsKeyDown(Keys.F2) & !lastKeyboardState.IsKeyDown(Keys.F2))
					{
						disconnect();
					}
				}
				else
				{
					if (keyboardState.IsKeyDown(Keys.F2) & !lastKeyboardState.IsKeyDown(Keys.F2))
					{
						connect();
					}
					if (keyboardState.IsKeyDown(Keys.F3) & !lastKeyboardState.IsKeyDown(Keys.F3))
					{
						serversFound.Clear();
						client.DiscoverLocalPeers(serverPort);
					}
				}

				// receive package
				IncomingMessage incoming = this.receiveData();

				// data stays null unless receiveData got a Data message of at least nine bytes, so
				// the code byte read below is in range.
				if (incoming.data != null)
				{
					// player update
					if (incoming.data[0] == (byte)ObjectCode.playerUpdate)
					{
						// find player in collection;
						bool foundPlayer = false;

						// netUpdate always gets 1 here, because the loop stops at the first match.
						int i = 1;


						foreach (PlayerCharacter player in remotePlayers.players)
						{
							if (player.uniqueID == incoming.uniqueID)
							{
								player.netUpdate(incoming.data, gameTime, i);
								i += 1;
								foundPlayer = true;
								break;
							}
						}

						if (foundPlayer == false)
						{
							// A first packet from an unknown ID only creates the entry; that
							// player's state is applied from the next packet on.
							remotePlayers.add(incoming.senderIP, incoming.uniqueID);
						}
					}

				}

				// Every remote player is refreshed each frame, whether or not a packet arrived for
				// it.
				foreach (PlayerCharacter player in remotePlayers.players)
				{
					player.refresh(gameTime);
				}
			}
		}

		public void discoverServers()
		{
			serversFound.Clear();
			client.DiscoverLocalPeers(serverPort);
		}

		public void sendPacket(byte[] packet, GameTime gameTime)
		{

			// Sends only when more than comInterval milliseconds have passed since the last send.
			// With 100, a send at 1000 ms blocks frames up to 1100 ms, and the next one goes out
			// on the first frame after that. Packets offered in between are dropped, not queued.
			if (gameTime.TotalGameTime.TotalMilliseconds - lastSentAt > comInterval)
			{
				NetOutgoingMessage outgoing = client.CreateMessage();
				outgoing.Write(packet);
				// UnreliableSequenced may lose packets and discards any that arrive behind a newer
				// one; the state is sent again every interval.
				client.SendMessage(outgoing, NetDeliveryMethod.UnreliableSequenced);

				lastSentAt = gameTime.TotalGameTime.TotalMilliseconds;
			}
		}

		public IncomingMessage receiveData()
		{

			NetIncomingMessage incomingMessage;

			IncomingMessage incomingMsg = new IncomingMessage();

			byte[] data = new byte[1];

			// Only one queued message is read per call, and the rest wait for later frames.
			if ((incomingMessage = client.ReadMessage()) != null)
			{
				switch (incomingMessage.MessageType)
				{
					case NetIncomingMessageType.Data:
						{
							data = incomingMessage.ReadBytes(incomingMessage.LengthBytes);
							// A player packet needs an object code byte followed by an 8-byte ID;
							// a shorter packet leaves the result with null data.
							if (data.Length < 1 + sizeof(long))
							{
								break;
							}
							incomingMsg.senderIP = incomingMessage.SenderEndPoint.Address;

							// The ID is read from bytes 1 to 8 of the packet itself, not from the
							// connection.
							incomingMsg.uniqueID = BitConverter.ToInt64(data, 1);

							incomingMsg.data = data;
							break;
						}
					case NetIncomingMessageType.StatusChanged:
						{
							NetConnectionStatus status = incomingMessage.SenderConnection.Status;

							break;
						}
					case NetIncomingMessageType.DebugMessage:
						{
							break;

						}
					case NetIncomingMessageType.DiscoveryResponse:
						{

							string name = incomingMessage.ReadString();
							serversFound.Add((incomingMessage.SenderEndPoint.Address, name));

							break;
						}
					default:
						{
							Console.WriteLine("unhandled message with type: "
								+ incomingMessage.MessageType);
							break;
						}
				}
			}
			return incomingMsg;
		}

		/// <summary>
		/// Time of the last send in total game milliseconds. It starts at 0, so the first send
		/// happens once game time passes comInterval.
		/// </summary>
		double lastSentAt;

		// drawing

		public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, MapCamera camera, Map2D map, GameFramework frameWork)
		{

			spriteBatch.DrawString(infoFont,
				">   Client: " + client.Status.ToString() + " " + client.ConnectionsCount.ToString() + " active connections (use [F2] to toggle connection, [F3] to search servers)",
				new Vector2(10,
				24),
				Color.Black);

			int y = 40;
			// Found servers are listed one per 14 pixels, starting below the status line at y 24.
			foreach (var entry in serversFound)
			{
				spriteBatch.DrawString(infoFont,
					">   Client: Server found - " + entry.addr.ToString() + " " + entry.name,
					new Vector2(10, y),
					Color.Black);
				y += 14;


			}

			// ServerConnection is read only while connected, which is when Lidgren has it set.
			if (client.ConnectionStatus== NetConnectionStatus.Connected)
			{
				spriteBatch.DrawString(
					infoFont, 
					">   Client connected to server "
						+client.ServerConnection.RemoteEndPoint.Address.ToString(),
						new Vector2(10, frameWork.resolution.Y - 44),
						Color.White);
			}

		}

	}
}
