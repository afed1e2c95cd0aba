/*
 * Byte-sized tags naming network message kinds; empty is zero.
 */
namespace The_Mining_Colony_21.Networking_classes
{
    enum ObjectCode : byte
    {
        empty,
        playerUpdate,
        badGuyPos
    }
}
