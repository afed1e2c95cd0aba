/*
 * Pairs a received raw byte payload with the IP address of its sender, so network code can pass
 * both along as one object.
 */
using System.Net;
using Lidgren.Network;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Monogame_networking_test.Sprite_classes;
using Monogame_networking_test.Networking_classes;


namespace Monogame_networking_test.Networking_classes
{
    public class IncomingMessage
    {
        public IPAddress senderIP;
        public byte[] data;
    }
   
}
