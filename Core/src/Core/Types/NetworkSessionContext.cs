/*
 * Mutable holder for one network session's state. It keeps the session and a pending async handle,
 * a packet reader and writer held for reuse, a map of host names to flags, and a list of T per
 * gamer. T must be storable and have a parameterless constructor.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Net;

namespace Core.Types
{
    public class NetworkSessionContext<T> where T:IStorable,new()
    {
        public static string HostType = "Xbox360";
        public static byte Version = 2;

        public bool HasReadNetwork;
        public bool DisconnectAll;
        public double SessionDurationSeconds;
        public NetworkActionState NetworkActionState;
        public AvailableNetworkSession ActiveAvailableNetworkSession;
        public PacketReader PacketReader;
        public PacketWriter PacketWriter;

        public NetworkSessionProperties NetworkSessionIdentifier;

        public System.IAsyncResult AsyncResult = null;
        public NetworkSession CurrentNetworkSession = null;
        public Dictionary<string, bool> PreviousHostsDictionary;
        /// <summary>
        /// Keyed by NetworkGamer, so each gamer maps to its own list of T.
        /// </summary>
        public Dictionary<NetworkGamer, List<T>> ToSendDictionary;

        public float BackOffTimeSeconds = 1.0f;

        /// <summary>
        /// Only the two dictionaries and the packet reader and writer are created here; the
        /// session, async result, available session and properties start null.
        /// </summary>
        public NetworkSessionContext()
        {
            PreviousHostsDictionary = new Dictionary<string,bool>();
            ToSendDictionary = new Dictionary<NetworkGamer,List<T>>();

            PacketReader = new PacketReader();
            PacketWriter = new PacketWriter();
        }
    }
}
