/*
 * Contract for writing an object to network packets and reading it back.
 */
using Microsoft.Xna.Framework.Net;

namespace Core.Types
{
    public interface IPacket
    {
        bool Write(PacketWriter wr);
        bool Read(PacketReader rd);
    }
}
