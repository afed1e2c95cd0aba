/*
 * Hosts the Lidgren server side. It listens on serverPort, answers local discovery requests, keeps
 * a copy of each client's player from the packets that client sends, and sends every player's
 * state to all connections at a throttled rate. It also loads its own copy of a level, runs that
 * level's bad guy spawn and respawn counts, and draws those bad guys over the local view while the
 * server runs. update is the per-frame entry: it handles F1, distributes players, reads at most
 * one message, then respawns bad guys. init must run before update, which uses the NetServer it
 * creates.
 */
using System;
using Lidgren;
using Lidgren.Network;

using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Networking_classes;
using The_Mining_Colony_21.Networking_classes;
using Monogame_networking_test.Main_menu;
using Monogame_networking_test.Framework;

namespace Monogame_networking_test
{
	public class NetworkingServer
	{
		// networking
		NetServer server;
		/// <summary>
		/// Mirrors whether the NetServer was running at the last update; draw and drawServerView
		/// read it.
		/// </summary>
		public bool serverActive;
		public int comInterval = 100;
		public int serverPort = 12345;

		// story and level
		public GameStory story = new GameStory();
		public Level level = new Level();

		// server hosted players and bad guys
		PlayerCollection serverPlayers = new PlayerCollection();
		BadGuys serverBadGuys = new BadGuys();

		SpriteFont infoFont;
		public void init(int _serverPort)
		{
			serverPort = _serverPort;

			// Setting Port binds the server to serverPort, the port clients connect to and probe
			// with discovery.
			NetPeerConfiguration config = new NetPeerConfiguration("MiningColony") { Port = serverPort };
			// Lidgren drops discovery requests unless this type is enabled, so without it a
			// client's F3 search finds nothing.
			config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);

			server = new NetServer(config);
			server.Start();
		}

		public void loadContent(ContentManager content, MainMenu mainMenu)
		{
			infoFont = content.Load<SpriteFont>("infoFont");


			serverPlayers.templatePlayer.sprite.spriteSheetName = "gfx/player_with_armour";
			serverPlayers.templatePlayer.sprite.spriteSheetWidth = 5;
			serverPlayers.templatePlayer.sprite.spriteSheetHeight = 1;
			serverPlayers.templatePlayer.sprite.tintColor = Color.Red;

			serverPlayers.templatePlayer.sprite.location.X = 400;

			serverPlayers.templatePlayer.sndWalkName = "sfx/step_cloth1";
			serverPlayers.templatePlayer.sndWalkPitch = 1.0f;
			serverPlayers.templatePlayer.sndRunName = "sfx/step_cloth2";
			serverPlayers.templatePlayer.sndHurtName = "sfx/sndPlayerHurt";
			serverPlayers.templatePlayer.sndDiesName = "sfx/sndPlayerDies";

			serverPlayers.loadContent(content);

			// level
			loadLevel(content, mainMenu);
			
		}

		public void loadLevel(ContentManager content, MainMenu mainMenu, FileName lvlName = null)
		{
			// story and level
			if (lvlName == null)
			{
				// With no level named, the server loads the same level the game loads at start.
				lvlName = new FileName("", "TEST2");
			}
			story.currentLevel = lvlName;
			// level is cleared so that mainMenu.loadLevel fills it through the ref; the local
			// camera exists only to pass to that call.
			level = null;

			// spawn bad guys

			MapCamera camera = new MapCamera();

			mainMenu.loadLevel(lvlName, content, ref level, camera);

			// Old bad guys are cleared, then each load-triggered entry spawns one and uses up one
			// respawn. An entry with respawnTimes 3 is left at 2, so update can spawn it twice
			// more.
			serverBadGuys.badGuys.Clear();
			foreach (SpawnLocation entry in level.spawnLocations)
			{
				if (entry.trigger == SpawnLocation.spawnTriggers.load)
				{
					serverBadGuys.spawn(entry, level.badGuyTemplates);
					entry.respawnTimes -= 1;
				}
			}
		}

		public void update(KeyboardState keyboardState, KeyboardState lastKeyboardState, GameTime gameTime)
		{
			if (server != null)
			{
				// serverActive follows the peer status. On its key-down frame, F1 shuts a running
				// server down or starts a stopped one.
				if (server.Status == NetPeerStatus.Running)
				{
					serverActive = true;
					if (keyboardState.IsKeyDown(Keys.F1) & !lastKeyboardState.IsKeyDown(Keys.F1))
					{
						server.Shutdown("Closing");
					}
				}
				else
				{
					serverActive = false;
					if (keyboardState.IsKeyDown(Keys.F1) & !lastKeyboardState.IsKeyDown(Keys.F1))
					{
						server.Start();
					}
				}

				// send server data
				distributePlayers(serverPlayers, gameTime);


				// receive package
				IncomingMessage incoming = this.receiveData();

				// receiveData does not check the size of Data messages, so this length check
				// guards the read of the object code byte.
				if (incoming.data != null && incoming.data.Length > 0)
				{
					// player update
					if (incoming.data[0] == (byte)ObjectCode.playerUpdate)
					{
						// find player in collection;
						bool foundPlayer = false;

						// serverNetUpdate always gets 1 here, because the loop stops at the first
						// match.
						int i = 1;

						foreach (PlayerCharacter player in serverPlayers.players)
						{
							if (player.uniqueID == incoming.uniqueID)
							{
								player.serverNetUpdate(incoming.data, gameTime, i);
								i += 1;
								foundPlayer = true;
								break;
							}
						}
						if (foundPlayer == false)
						{
							// An unknown sender gets an entry on its first packet; its state is
							// applied from the next packet on.
							serverPlayers.add(incoming.senderIP, incoming.uniqueID);
						}
					}
				}

				// spawn a new bad guy if it is time to
				foreach (SpawnLocation entry in level.spawnLocations)
				{
					// A load-triggered entry with respawns left spawns again once its last bad guy,
					// the one whose first waypoint is the entry's location, is gone.
					if (entry.respawnTimes > 0 && entry.trigger == SpawnLocation.spawnTriggers.load
						&& !serverBadGuys.badGuys.Exists(badGuy => badGuy.wayPoints[0] == entry.location))
					{
						// With respawnTimes at 1, the first update after that entry's last bad guy
						// is gone spawns a new one and leaves 0, after which the entry spawns no
						// more.
						serverBadGuys.spawn(entry, level.badGuyTemplates);
						entry.respawnTimes -= 1;
					}
				}
			}
		}

		/// <summary>
		/// Toggles the server as F1 does in update; the next update sets serverActive again from
		/// the peer status.
		/// </summary>
		public void toggleServerActive()
		{

			if (server != null)
			{
				if (server.Status == NetPeerStatus.Running)
				{
					serverActive = true;
					server.Shutdown("Closing");
				}
				else
				{
					serverActive = false;
					server.Start();
				}
			}
		}

		public IncomingMessage receiveData()
		{

			NetIncomingMessage incomingMessage;

			IncomingMessage incomingMsg = new IncomingMessage();

			byte[] data = new byte[1];

			// At most one queued message is handled per call.
			if ((incomingMessage = server.ReadMessage()) != null)
			{
				switch (incomingMessage.MessageType)
				{
					case NetIncomingMessageType.Data:
						{
							data = incomingMessage.ReadBytes(incomingMessage.LengthBytes);
							incomingMsg.senderIP = incomingMessage.SenderConnection.RemoteEndPoint.Address;
							// Unlike on the client, the sender's ID comes from its Lidgren
							// connection, not from the packet bytes.
							incomingMsg.uniqueID = incomingMessage.SenderConnection.RemoteUniqueIdentifier;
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

					// Answers a client's discovery probe with a name string, which the client's
					// receiveData reads into serversFound.
					case NetIncomingMessageType.DiscoveryRequest:
						{
							NetOutgoingMessage response = server.CreateMessage();

							response.Write("MiningColonyServer");

							server.SendDiscoveryResponse(response, incomingMessage.SenderEndPoint);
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
		/// Separate send times let players and bad guys each keep their own comInterval throttle;
		/// both start at 0.
		/// </summary>
		double lastSentPlayersAt;
		double lastSentBadGuysAt;
		/// <summary>
		/// Once more than comInterval milliseconds have passed since the last round, serializes
		/// each player once and sends the packet to every connection; frames in between send
		/// nothing. With DebugTMC.showPlayerNetShadow set, the skip test always passes, so every
		/// connection gets every player.
		/// </summary>
		public void distributePlayers(PlayerCollection players, GameTime gameTime)
		{
			// send that to all clients
			if (gameTime.TotalGameTime.TotalMilliseconds - lastSentPlayersAt > comInterval)
			{

				// collect players to send
				foreach (PlayerCharacter playerOut in players.players)
				{
					// get packet to send
					byte[] packet = playerOut.serializeState(gameTime);

					// send to all connections
					foreach (NetConnection connection in server.Connections) // send to all connections
					{
						// skip the player's own connection unless net shadows are shown
						if (DebugTMC.showPlayerNetShadow || connection.RemoteEndPoint.Address != playerOut.clientIP)
						{
							sendPacket(packet, connection);
						}

					}
				}
				// The time is stored after the whole round, so one round is never split across
				// frames.
				lastSentPlayersAt = gameTime.TotalGameTime.TotalMilliseconds;
			}

		}

		/// <summary>
		/// Runs the same throttled round as distributePlayers for bad guys, with its own timestamp
		/// and no per-connection skip.
		/// </summary>
		public void distributeBadGuys(BadGuys badGuys, GameTime gameTime)
		{
			// send that to all clients
			if (gameTime.TotalGameTime.TotalMilliseconds - lastSentBadGuysAt > comInterval)
			{
				// collect bad guys to send
				foreach (BadGuyCharacter badGuyOut in badGuys.badGuys)
				{
					// get packet to send
					byte[] packet = badGuyOut.serializeState(gameTime);

					// send to all connections
					foreach (NetConnection connection in server.Connections) // send to all connections
					{
						sendPacket(packet, connection);
					}
				}
				lastSentBadGuysAt = gameTime.TotalGameTime.TotalMilliseconds;
			}

		}
		public void sendPacket(byte[] packet, NetConnection target)
		{
			NetOutgoingMessage outgoing = server.CreateMessage();
			outgoing.Write(packet);
			// UnreliableSequenced can lose packets and drops any that arrive behind a newer one;
			// the next round resends the state.
			server.SendMessage(outgoing, target, NetDeliveryMethod.UnreliableSequenced);
		}



		public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, GameFramework frameWork)
		{

			spriteBatch.DrawString(infoFont, ">   Server active " + serverActive.ToString() + " (use [F1] to toggle server status) ", new Vector2(10, 10), Color.Black);

			// The connected-clients line shows only while the server runs and the game is in the
			// main menu.
			if ((serverActive) & (frameWork.gameMode==GameFramework.mode.mainMenu))
			{
				string plural = "s";
				// plural drops the s only for exactly one connection, so zero shows "clients".
				if (server.ConnectionsCount == 1)
				{
					plural="";
				}


				spriteBatch.DrawString(infoFont, 
					">   Server active, " + server.ConnectionsCount.ToString() + " client" + plural + " connected",
					new Vector2(10, frameWork.resolution.Y - 30), Color.White);
			}

		}
		public void drawServerView(SpriteBatch spriteBatch, MapCamera camera, Map2D map)
		{
			// draw bad guys collection
			if (serverActive)
			{
				// The server's own bad guys are drawn into the local view only while the server
				// runs.
				serverBadGuys.draw(spriteBatch, camera, map);
			}


		}


	}
}
