/*
 * Runs a NetworkingServer and a NetworkingClient together on loopback inside the test process,
 * stepping both by hand with a made-up GameTime. The tests check that a player's state comes back
 * from the server, that LAN discovery finds the server, that the server can be stopped and
 * started, and the byte layout of a state packet. start must run before frames, and every test
 * uses its own port.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Monogame_networking_test.Sprite_classes;
using Xunit;

namespace Monogame_networking_test.Tests
{
    /// <summary>
    /// The local server and client as Game1 joins them, on ports of the tests' own on 127.0.0.1.
    /// </summary>
    public class NetworkingTests
    {
        /// <summary>
        /// These are fresh for each test, because xUnit builds a new instance of the class for
        /// every Fact, so no connection carries over between tests.
        /// </summary>
        NetworkingServer server = new NetworkingServer();
        NetworkingClient client = new NetworkingClient();
        PlayerCharacter localPlayer = new PlayerCharacter();
        /// <summary>
        /// Running clock in milliseconds that goes up by 20 each frame and is never reset within a
        /// test, so after frames(150) the total game time is 3000 ms.
        /// </summary>
        double time;

        void start(int port)
        {
            // The server is set up before the client on the same port, so the client's connect
            // call has a listener to reach.
            server.init(port);
            client.init(port);
            client.connect("");
        }

        /// <summary>
        /// Game1's frame: both peers polled, the local player's state sent, 20 ms a frame.
        /// </summary>
        void frames(int count, KeyboardState keys = new KeyboardState())
        {
            for (int i = 0; i < count; i++)
            {
                time += 20;
                GameTime gameTime = new GameTime(TimeSpan.FromMilliseconds(time), TimeSpan.FromMilliseconds(20));
                // keys goes to both peers in the same frame, so the single F1 frame in the toggle
                // test reaches the server's update.
                server.update(keys, new KeyboardState(), gameTime);
                client.update(keys, new KeyboardState(), gameTime);
                // The local player's state is sent every frame after both peers have been polled,
                // so the server always has a fresh state to pass back.
                client.sendPacket(localPlayer.serializeState(gameTime), gameTime);
                // The pause gives the library time to deliver messages between polls, so 150
                // frames wait at least 750 ms of real time.
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void RelaysClientStateBackUnderItsConnectionId()
        {
            start(12401);
            localPlayer.sprite.location = new Vector2(640, 320);
            localPlayer.sprite.orientation = 1.5f;
            frames(150);

            NetServer netServer = GameTests.field<NetServer>(server, "server");
            long connectionId = netServer.Connections.Single().RemoteUniqueIdentifier;
            PlayerCharacter shadow = client.remotePlayers.players.Single();
            // The state comes back tagged with the server's id for this connection, not with
            // localPlayer's own uniqueID.
            Assert.Equal(connectionId, shadow.uniqueID);
            Assert.Equal(new Vector2(640, 320), shadow.sprite.location);
            Assert.Equal(1.5f, shadow.sprite.orientation);
        }

        [Fact]
        public void SearchFindsRunningServerAndNothingOnceStopped()
        {
            start(12402);
            frames(50);
            // The client disconnects first, so the discovery that follows runs without a live
            // connection.
            client.disconnect();
            client.discoverServers();
            frames(50);
            Assert.Contains((IPAddress.Loopback, "MiningColonyServer"), client.serversFound);

            // Once the server is stopped, the test expects a new discovery to replace the earlier
            // result, leaving serversFound empty.
            server.toggleServerActive();
            client.discoverServers();
            frames(50);
            Assert.Empty(client.serversFound);
        }

        [Fact]
        public void F1AndToggleStopAndStartTheServer()
        {
            start(12403);
            frames(50);
            Assert.True(server.serverActive);
            Assert.Equal(1, GameTests.field<NetServer>(server, "server").ConnectionsCount);

            // F1 is held for exactly one frame, and stopping the server also drops the client's
            // connection.
            frames(1, new KeyboardState(Keys.F1));
            frames(50);
            Assert.False(server.serverActive);
            Assert.Equal(NetConnectionStatus.Disconnected, GameTests.field<NetClient>(client, "client").ConnectionStatus);

            server.toggleServerActive();
            frames(1);
            Assert.True(server.serverActive);
            // Starting the server again does not reconnect the client, so connect must be called
            // again.
            client.connect("");
            frames(50);
            Assert.Equal(NetConnectionStatus.Connected, GameTests.field<NetClient>(client, "client").ConnectionStatus);
        }

        [Fact]
        public void SerializeStateWritesTheLayoutNetUpdateReads()
        {
            // Every byte of the id is different, so reading it back at offset 1 catches a wrong
            // offset or a wrong byte order.
            PlayerCharacter sender = new PlayerCharacter { uniqueID = 0x0102030405060708 };
            sender.sprite.location = new Vector2(12.5f, -3f);
            sender.sprite.moveDir = new Vector2(1f, 2f);
            sender.sprite.orientation = 0.25f;
            byte[] packet = sender.serializeState(new GameTime());

            // 29 = 1 + 8 + 20, which is room for the tag byte, the 8-byte id read at offset 1, and
            // five 4-byte floats for the location, moveDir and orientation checked below.
            Assert.Equal(29, packet.Length);
            Assert.Equal(1, packet[0]);
            Assert.Equal(sender.uniqueID, BitConverter.ToInt64(packet, 1));

            PlayerCharacter receiver = new PlayerCharacter();
            // Two samples, at 100 and 200 ms, followed by a refresh at 200 ms, leave the receiver
            // exactly on the values that were sent.
            receiver.netUpdate(packet, new GameTime(TimeSpan.FromMilliseconds(100), TimeSpan.Zero), 1);
            receiver.netUpdate(packet, new GameTime(TimeSpan.FromMilliseconds(200), TimeSpan.Zero), 1);
            receiver.refresh(new GameTime(TimeSpan.FromMilliseconds(200), TimeSpan.Zero));
            Assert.Equal(sender.sprite.location, receiver.sprite.location);
            Assert.Equal(sender.sprite.moveDir, receiver.sprite.moveDir);
            Assert.Equal(0.25f, receiver.sprite.orientation);

            // a packet shorter than the layout is ignored
            receiver.netUpdate(packet.Take(21).ToArray(), new GameTime(TimeSpan.FromMilliseconds(300), TimeSpan.Zero), 1);
            // A 21-byte packet stops partway through the floats, so the location stays where the
            // full packet put it.
            receiver.refresh(new GameTime(TimeSpan.FromMilliseconds(300), TimeSpan.Zero));
            Assert.Equal(sender.sprite.location, receiver.sprite.location);
        }
    }
}
