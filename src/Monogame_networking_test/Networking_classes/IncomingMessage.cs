/*
 * Holds one received network payload with its sender address and ID.
 */
using System.Net;

namespace Monogame_networking_test.Networking_classes
{
    public class IncomingMessage
    {
        public IPAddress senderIP;
        public long uniqueID;
        public byte[] data;
    }
}
