/*
 * Declares a packet receiver that opens a socket on a port, returns APFPStruct lists and closes
 * it; its two flags match SendPacket's.
 */
using System.Net.Sockets;
using System.Collections.Generic;

namespace MagicalFinder
{
    public interface IReceivePacket
    {
        bool IPv6Support { get; set; }
        bool ProtocolVer2 { get; set; }
        ushort RecvPortNumber { get; }
        bool OpenSocket(ushort PortNumber);
        void CloseSocket();
        List<APFPStruct> getAPFPStructList(bool bDiscoveryPacket);
    }
}
