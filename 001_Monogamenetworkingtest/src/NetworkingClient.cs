/*
 * Wraps a Lidgren client that connects to a server on serverPort, searches the local network for
 * servers, and exchanges player state packets. Game1 calls init and connect once, then update each
 * frame. update handles the F2 and F3 keys, drains the incoming queue through receiveData, and
 * applies or registers player updates in remotePlayers. sendPacket limits outgoing state to one
 * packet per comInterval ms, and discovery answers collected in receiveData fill serversFound,
 * which draw lists beside the connection status.
 */
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Map_classes;
using System;
using System.Collections.Generic;
using Monogame_networking_test.Networking_classes;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Framework;
using System.Net;

namespace Monogame_networking_test
{
    public class NetworkingClient
    {
        private NetClient client;
        public int comInterval = 100;
        public int serverPort = 12345;
        private SpriteFont infoFont;
        /// <summary>
        /// Game time in ms of the last packet sent; it starts at 0, so the first send happens once
        /// game time passes comInterval.
        /// </summary>
        private double lastSentAt;
        /// <summary>
        /// Remote players matched by sender address, updated from incoming packets and refreshed
        /// every frame.
        /// </summary>
        public PlayerCollection remotePlayers = new PlayerCollection();
        /// <summary>
        /// Address and announcement text of each server that answered discovery; cleared before
        /// each new search.
        /// </summary>
        public List<(System.Net.IPAddress, string)> serversFound = new List<(System.Net.IPAddress, string)>();

        public void init(int _serverPort)
        {
            // The app identifier "MiningColony" matches the server's; Lidgren only pairs peers
            // whose identifiers agree.
            NetPeerConfiguration config = new NetPeerConfiguration("MiningColony");
            client = new NetClient(config);
            serverPort = _serverPort;
            client.Start();
        }

        public void connect(String ip = "")
        {
            // An empty address means this machine, where Game1 also runs a server.
            if (ip == "")
            {
                ip = "127.0.0.1";
            }
            // Connect only starts the handshake; the outcome shows up later in ConnectionsCount
            // and ConnectionStatus.
            client.Connect(ip, serverPort);
        }

        public void disconnect()
        {
            client.Disconnect("bye");
        }

        public void loadContent(ContentManager content)
        {
            infoFont = content.Load<SpriteFont>("infoFont");
            remotePlayers.templatePlayer.sprite.spriteSheetName = "gfx/player_with_armour";
            remotePlayers.templatePlayer.sprite.spriteSheetWidth = 5;
            remotePlayers.templatePlayer.sprite.spriteSheetHeight = 1;
            remotePlayers.templatePlayer.sprite.tintColor = Color.Red;
            remotePlayers.templatePlayer.sprite.location.X = 400;

            remotePlayers.loadContent(content);
        }

        public void update(KeyboardState keyboardState, KeyboardState lastKeyboardState, GameTime gameTime)
        {
            // initialized
            if (client != null)
            {
                // F2 disconnects while connected and connects while not; F3 searches only while
                // disconnected.
                if (client.ConnectionsCount > 0)
                {
                    if (keyboardState.IsKeyDown(Keys.F2) && !lastKeyboardState.IsKeyDown(Keys.F2))
                    {
                        disconnect();
                    }
                } else
                {
                    if (keyboardState.IsKeyDown(Keys.F2) && !lastKeyboardState.IsKeyDown(Keys.F2))
                    {
                        connect();
                    }
                    if (keyboardState.IsKeyDown(Keys.F3) && !lastKeyboardState.IsKeyDown(Keys.F3))
                    {
                        serversFound.Clear();
                        // Broadcasts a discovery request on serverPort; answers arrive later as
                        // DiscoveryResponse messages handled in receiveData.
                        client.DiscoverLocalPeers(serverPort);
                    }
                }
                IncomingMessage message = receiveData();
                // Only payloads whose first byte is 1 count as player updates, so the zero
                // placeholder returned when nothing arrived is ignored.
                if (message.data != null && message.data.Length > 0 && message.data[0] == 1) //incoming player data update
                {
                    bool found = false;
                    int pIndex = 1;
                    // Players are matched by sender address. A packet from an unknown address only
                    // registers a new player, and its contents are not applied until that address
                    // sends again.
                    foreach (PlayerCharacter playerCharacter in remotePlayers.players)
                    {
                        if (playerCharacter.clientIP == message.senderIP)
                        {
                            playerCharacter.netUpdate(message.data, gameTime, pIndex);
                            pIndex += 1;
                            found = true;
                            break;
                        }
                    }
                    if (found == false) //no existing match, add new player
                    {
                        remotePlayers.add(message.senderIP);
                    }
                }
                // Refresh runs every frame for every remote player, whether or not a packet
                // arrived.
                foreach(PlayerCharacter playerCharacter in remotePlayers.players) {
                    playerCharacter.refresh(gameTime);
                }
            }
        }

        /// <summary>
        /// Same search as F3 in update, callable directly.
        /// </summary>
        public void discoverServers()
        {
            serversFound.Clear();
            client.DiscoverLocalPeers(serverPort);
        }
        public void sendPacket(byte[] packet, GameTime gameTime)
        {
            // Example with comInterval 100: after a send at 101 ms, the next one waits until game
            // time exceeds 201 ms; calls in between send nothing and are not queued.
            if (gameTime.TotalGameTime.TotalMilliseconds - lastSentAt > comInterval)
            {
                NetOutgoingMessage message = client.CreateMessage();
                message.Write(packet);
                // UnreliableSequenced may lose packets and drops any that arrive after a newer
                // one, which fits state that is resent at regular intervals.
                client.SendMessage(message, NetDeliveryMethod.UnreliableSequenced); 
                lastSentAt = gameTime.TotalGameTime.TotalMilliseconds;
            }
        }
        public IncomingMessage receiveData()
        {
            NetIncomingMessage message;
            IncomingMessage incomingMessage = new IncomingMessage();
            // Single zero byte, returned when no Data message is read in this call.
            byte[] data = new byte[1]; // empty area
            // Drains the whole queue; the returned data and senderIP come from the last Data
            // message read, and discovery responses met on the way are added to serversFound.
            while ((message = client.ReadMessage()) != null)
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

                    case NetIncomingMessageType.DiscoveryResponse:
                        // remember each server discovered
                        string serverMessage = message.ReadString();
                        serversFound.Add((message.SenderEndPoint.Address, serverMessage));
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

        public void draw(SpriteBatch spriteBatch, GraphicsDevice graphicsDevice, MapCamera camera, Map2D map, GameFramework frameWork)
        {
            spriteBatch.DrawString(
                        infoFont,
                        ">   Client: " + client.Status.ToString() + " " + client.ConnectionsCount.ToString() + " active connections (use [F2] to toggle connection, [F3] to search servers)",
                        new Vector2(10, 24),
                        Color.Black
                        );

            // Found servers are listed from y = 40, 14 pixels apart, below the client status line
            // at y = 24.
            int serversFoundText = 40;
            foreach((System.Net.IPAddress, string) serverFound in serversFound) {
                spriteBatch.DrawString(
                            infoFont,
                            ">   Client: Server found - " + serverFound.Item1.ToString() + " " + serverFound.Item2,
                            new Vector2(10, serversFoundText),
                            Color.Black
                            );
                serversFoundText += 14;
            }
            
            // The connected address is shown near the bottom edge, 14 pixels above the server's
            // line.
            if (client.ConnectionStatus == NetConnectionStatus.Connected)
            {
                spriteBatch.DrawString(
                        infoFont,
                        ">   Client connected to server " + client.ServerConnection.RemoteEndPoint.Address.ToString(),
                        new Vector2(10, frameWork.resolution.Y - 44),
                        Color.White
                        );
            }
        }
    }
}
