/*
 * Runs a Lidgren server on serverPort that answers local discovery, collects player state packets
 * from clients, and every comInterval ms sends each known player's state to every connection.
 * Game1 calls init once, then update each frame. update handles the F1 start and stop key,
 * broadcasts through distributePlayers, then reads one queued message via receiveData and either
 * applies it to serverPlayers or registers its sender. draw shows whether the server is running
 * and how many clients are connected.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Framework;
using Monogame_networking_test.Map_classes;
using Monogame_networking_test.Networking_classes;
using Monogame_networking_test.Sprite_classes;
using System;

namespace Monogame_networking_test

{
    public class NetworkingServer
    {
        private NetServer server;
        /// <summary>
        /// Reflects whether the server was running when update last checked; draw reads it.
        /// </summary>
        public bool serverActive;
        public int comInterval = 100;
        public int serverPort = 12345;
        /// <summary>
        /// Players known to the server, matched by client address; their states are what
        /// distributePlayers sends out.
        /// </summary>
        PlayerCollection serverPlayers = new PlayerCollection();
        private SpriteFont infoFont;

        /// <summary>
        /// Game time in ms of the last broadcast round; starts at 0.
        /// </summary>
        private double lastSentPlayersAt;

        public void init(int _serverPort)
        {
            serverPort = _serverPort;
            NetPeerConfiguration config = new NetPeerConfiguration("MiningColony");
            // Local port the server listens on; clients connect and send discovery to this same
            // port.
            config.Port = serverPort;
            // Lidgren leaves discovery requests disabled by default, so without this the
            // DiscoveryRequest case would never be reached.
            config.EnableMessageType(NetIncomingMessageType.DiscoveryRequest);
            server = new NetServer(config);
            server.Start();
        }
        public void loadContent(ContentManager content)
        {
            infoFont = content.Load<SpriteFont>("infoFont");
            serverPlayers.templatePlayer.sprite.spriteSheetName = "gfx/player_with_armour";
            serverPlayers.templatePlayer.sprite.spriteSheetWidth = 5;
            serverPlayers.templatePlayer.sprite.spriteSheetHeight = 1;
            serverPlayers.templatePlayer.sprite.tintColor = Color.Red;
            serverPlayers.templatePlayer.sprite.location.X = 400;

            serverPlayers.loadContent(content);
        }
        public void update(KeyboardState keyboardState, KeyboardState lastKeyboardState, GameTime gameTime)
        {
            // initialized
            if (server != null)
            {
                // F1 shuts the server down while it is running and restarts it while stopped;
                // serverActive follows the status seen at the top of this frame.
                if (server.Status == NetPeerStatus.Running)
                {
                    serverActive = true;
                    if (keyboardState.IsKeyDown(Keys.F1) && !lastKeyboardState.IsKeyDown(Keys.F1))
                    {
                        server.Shutdown("Closing");
                    }
                } else
                {
                    serverActive = false;
                    if (keyboardState.IsKeyDown(Keys.F1) && !lastKeyboardState.IsKeyDown(Keys.F1))
                    {
                        server.Start();
                    }
                }
                // The broadcast runs before reading input, so this round sends player states as
                // they were before this frame's packet.
                distributePlayers(serverPlayers, gameTime);

                IncomingMessage message = receiveData();
                // As on the client, a first byte of 1 marks a player update, and the zero
                // placeholder means nothing arrived.
                if (message.data != null && message.data.Length > 0 && message.data[0] == 1) //incoming player data update
                {
                    bool found = false;
                    int pIndex = 1;
                    // Matched by client address; a first packet from a new address only adds a
                    // player and is not applied.
                    foreach (PlayerCharacter playerCharacter in serverPlayers.players)
                    {
                        if (playerCharacter.clientIP == message.senderIP)
                        {
                            playerCharacter.serverNetUpdate(message.data, gameTime, pIndex);
                            pIndex += 1;
                            found = true;
                            break;
                        }
                    }
                    if (found == false) //no existing match, add new player
                    {
                        serverPlayers.add(message.senderIP);
                    }
                }

                foreach(PlayerCharacter serverPlayer in serverPlayers.players) {
                }
            }
        }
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
        public IncomingMessage receiveData() { 
            NetIncomingMessage message;
            IncomingMessage incomingMessage = new IncomingMessage();
            byte[] data = new byte[1]; // empty area
            // One message is read per call; the rest stay queued for the next frames, so no Data
            // message overwrites another.
            if ((message = server.ReadMessage()) != null)
            {
                switch (message.MessageType)
                {
                    case NetIncomingMessageType.Data:
                        // handle custom messages
                        data =  message.ReadBytes(message.LengthBytes);
                        incomingMessage.senderIP = message.SenderConnection.RemoteEndPoint.Address;

                        break;

                    case NetIncomingMessageType.StatusChanged:
                        // handle connection status messages
                        NetConnectionStatus status = message.SenderConnection.Status;

                        break;

                    case NetIncomingMessageType.DebugMessage:
                        // handle debug messages
                        // (only received when compiled in DEBUG mode)
                        break;

                    case NetIncomingMessageType.DiscoveryRequest:
                        // Create a response and write some example data to it
                        NetOutgoingMessage response = server.CreateMessage();
                        // The client reads this string with ReadString and stores it beside the
                        // server address in serversFound.
                        response.Write("MiningColonyServer");
                        // Send the response to the sender of the request
                        server.SendDiscoveryResponse(response, message.SenderEndPoint);
                        break;

                    default:
                        Console.WriteLine("unhandled message with type: "
                            + message.MessageType.ToString());
                        break;
                }
            }
            incomingMessage.data = data;
            return incomingMessage;
        }
        /// <summary>
        /// Example: with 2 players and 3 connections, each round sends 6 messages; a round runs
        /// only when more than comInterval ms have passed since the last one.
        /// </summary>
        public void distributePlayers(PlayerCollection players, GameTime gameTime) {
            if (gameTime.TotalGameTime.TotalMilliseconds - lastSentPlayersAt > comInterval)
            {
                foreach (PlayerCharacter player in players.players)
                {
                    byte[] packet = player.serializeState(gameTime);
                    foreach (NetConnection remoteConnection in server.Connections)
                    {
                        sendPacket(packet, remoteConnection);
                    }
                }
                lastSentPlayersAt = gameTime.TotalGameTime.TotalMilliseconds;
            }

        }

        /// <summary>
        /// Creates a new message for each target, copying the same packet bytes into it, and sends
        /// it with the same unreliable sequenced delivery the client uses.
        /// </summary>
        public void sendPacket(byte[] packet, NetConnection target) {
            NetOutgoingMessage message = server.CreateMessage();
            message.Write(packet);
            server.SendMessage(message, target, NetDeliveryMethod.UnreliableSequenced); 
        }

        public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, GameFramework frameWork)
        {
            // Top status line at y = 10, above the client's lines.
            spriteBatch.DrawString(
                        infoFont,
                        ">   Server active " + serverActive.ToString() + "" + " (use [F1] to toggle server status) ",
                        new Vector2(10, 10),
                        Color.Black
                        );

            if (serverActive && frameWork.gameMode == GameFramework.mode.mainMenu) {
                // Example: 1 connection gives "1 client connected", while 0 or 3 give "clients".
                string plural = "s";
                if (server.ConnectionsCount == 1) plural = "";
                spriteBatch.DrawString(
                        infoFont,
                        ">   Server active, " + server.ConnectionsCount.ToString() + " client" + plural + " connected",
                        new Vector2(10, frameWork.resolution.Y - 30),
                        Color.White
                        );
            }
        }

    }
}
