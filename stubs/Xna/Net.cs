// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Net): System Link between the sessions hosted and joined in this process.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    public sealed class NetworkSessionProperties
    {
    }

    public class PacketWriter : BinaryWriter
    {
        public PacketWriter()
            : base(new MemoryStream()) { }

        internal byte[] TakeBytes()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader()
            : base(new MemoryStream()) { }

        internal void Fill(byte[] bytes)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(bytes, 0, bytes.Length);
            stream.Position = 0;
        }
    }

    public class NetworkGamer : Gamer
    {
        internal NetworkGamer(NetworkSession session, NetworkSession side, string gamertag)
        {
            Session = session;
            Side = side;
            Gamertag = gamertag;
        }

        /// <summary>
        /// The session object of the side this gamer plays on.
        /// </summary>
        internal NetworkSession Side { get; private set; }

        internal NetworkSession Session { get; private set; }
        public bool IsLocal { get { return Side == Session; } }
        public bool IsHost { get { return Side.IsHost; } }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        private readonly Queue<KeyValuePair<NetworkGamer, byte[]>> received = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, string gamertag)
            : base(session, session, gamertag) { }

        public bool IsDataAvailable { get { return received.Count > 0; } }

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient)
        {
            // The options are ignored: XNA may drop or reorder packets sent without Reliable or
            // InOrder, but here every packet arrives, in order, at the recipient side's next
            // Update.
            Session.Send(data.TakeBytes(), recipient.Side);
        }

        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            if (received.Count == 0)
            {
                sender = null;
                return 0;
            }
            KeyValuePair<NetworkGamer, byte[]> packet = received.Dequeue();
            sender = packet.Key;
            data.Fill(packet.Value);
            return packet.Value.Length;
        }

        /// <summary>
        /// Does nothing; XNA turns voice sending to that gamer on or off.
        /// </summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable) { }

        internal void Receive(NetworkGamer sender, byte[] bytes)
        {
            received.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, bytes));
        }
    }

    public sealed class GamerCollection<T> : ReadOnlyCollection<T> where T : Gamer
    {
        internal GamerCollection(IList<T> gamers)
            : base(gamers) { }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class GamerLeftEventArgs : EventArgs
    {
        public GamerLeftEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; private set; }
    }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        /// <summary>
        /// The reason is dropped here; XNA keeps it in EndReason.
        /// </summary>
        public NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { }
    }

    public sealed class AvailableNetworkSession
    {
        internal AvailableNetworkSession(HostedSession hosted)
        {
            Hosted = hosted;
            HostGamertag = hosted.HostGamertag;
        }

        internal HostedSession Hosted { get; private set; }
        public string HostGamertag { get; private set; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions)
            : base(sessions) { }
    }

    /// <summary>
    /// A session hosted in this process; each side that takes part has its own NetworkSession.
    /// </summary>
    internal sealed class HostedSession
    {
        internal NetworkSessionType Type;
        internal int MaxGamers;
        internal string HostGamertag;
        internal bool Ended;
        internal NetworkSession Host;
        internal List<NetworkSession> Sides = new List<NetworkSession>();
    }

    public sealed class NetworkSession : IDisposable
    {
        private static readonly List<HostedSession> hostedSessions = new List<HostedSession>();

        private readonly HostedSession hosted;
        private readonly Dictionary<NetworkSession, NetworkGamer> gamers = new Dictionary<NetworkSession, NetworkGamer>();
        private readonly List<NetworkGamer> allGamers = new List<NetworkGamer>();
        private readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        private readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        private readonly Queue<Action> pending = new Queue<Action>();

        private NetworkSession(HostedSession hosted, SignedInGamer profile)
        {
            this.hosted = hosted;
            AllGamers = new GamerCollection<NetworkGamer>(allGamers);
            RemoteGamers = new GamerCollection<NetworkGamer>(remoteGamers);
            LocalGamers = new GamerCollection<LocalNetworkGamer>(localGamers);

            foreach (NetworkSession side in hosted.Sides)
            {
                NetworkGamer gamer = Add(side);
                pending.Enqueue(() => RaiseJoined(gamer));
                side.pending.Enqueue(() => side.RaiseJoined(side.Add(this)));
            }
            hosted.Sides.Add(this);
            if (hosted.Host == null)
            {
                hosted.Host = this;
            }
            // Each side has exactly one local gamer, the first signed-in profile, whatever
            // maxLocalGamers says; XNA can seat several local profiles.
            LocalNetworkGamer local = new LocalNetworkGamer(this, profile.Gamertag);
            gamers.Add(this, local);
            allGamers.Add(local);
            localGamers.Add(local);
            pending.Enqueue(() => RaiseJoined(local));
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        public GamerCollection<NetworkGamer> AllGamers { get; private set; }
        public GamerCollection<NetworkGamer> RemoteGamers { get; private set; }
        public GamerCollection<LocalNetworkGamer> LocalGamers { get; private set; }
        public bool IsDisposed { get; private set; }
        public bool IsHost { get { return hosted.Host == this; } }

        public NetworkGamer Host
        {
            get { return allGamers.FirstOrDefault(g => g.IsHost); }
        }

        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots,
            NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            SignedInGamer profile = Profile();
            HostedSession hosted = new HostedSession { Type = sessionType, MaxGamers = maxGamers, HostGamertag = profile.Gamertag };
            hostedSessions.Add(hosted);
            // The session is built before BeginCreate returns, and privateGamerSlots and
            // sessionProperties are ignored; XNA creates it asynchronously.
            return CompletedResult.Complete(new NetworkSession(hosted, profile), callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result)
        {
            return (NetworkSession)((CompletedResult)result).Value;
        }

        public static IAsyncResult BeginFind(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties,
            AsyncCallback callback, object asyncState)
        {
            // Finds only SystemLink sessions hosted in this process that have not ended and have
            // room; XNA searches the network, and searchProperties and maxLocalGamers are ignored
            // here.
            List<AvailableNetworkSession> found = hostedSessions
                .Where(h => sessionType == NetworkSessionType.SystemLink && h.Type == sessionType && !h.Ended && h.Sides.Count < h.MaxGamers)
                .Select(h => new AvailableNetworkSession(h)).ToList();
            return CompletedResult.Complete(new AvailableNetworkSessionCollection(found), callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            return (AvailableNetworkSessionCollection)((CompletedResult)result).Value;
        }

        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            SignedInGamer profile = Profile();
            HostedSession hosted = availableSession.Hosted;
            if (hosted.Ended || hosted.Sides.Count >= hosted.MaxGamers)
            {
                // XNA throws NetworkSessionJoinException for a full or ended session instead.
                throw new InvalidOperationException("The session has ended or is full.");
            }
            return CompletedResult.Complete(new NetworkSession(hosted, profile), callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result)
        {
            return (NetworkSession)((CompletedResult)result).Value;
        }

        /// <summary>
        /// Raises the events and takes in the data that have come since the last Update.
        /// </summary>
        public void Update()
        {
            while (pending.Count > 0 && !IsDisposed)
            {
                pending.Dequeue()();
            }
        }

        /// <summary>
        /// Leaves the session; the host leaving ends it for all.
        /// </summary>
        public void Dispose()
        {
            if (IsDisposed)
            {
                return;
            }
            IsDisposed = true;
            bool wasHost = IsHost;
            hosted.Sides.Remove(this);
            if (wasHost)
            {
                hosted.Ended = true;
                hostedSessions.Remove(hosted);
            }
            foreach (NetworkSession side in hosted.Sides)
            {
                NetworkSession other = side;
                if (wasHost)
                {
                    other.pending.Enqueue(() => other.End(NetworkSessionEndReason.HostEndedSession));
                }
                else
                {
                    other.pending.Enqueue(() => other.Remove(this));
                }
            }
        }

        internal void Send(byte[] bytes, NetworkSession recipient)
        {
            if (hosted.Sides.Contains(recipient))
            {
                recipient.pending.Enqueue(() =>
                {
                    NetworkGamer sender;
                    if (recipient.gamers.TryGetValue(this, out sender))
                    {
                        recipient.localGamers[0].Receive(sender, bytes);
                    }
                });
            }
        }

        private static SignedInGamer Profile()
        {
            if (Gamer.SignedInGamers.Count == 0)
            {
                throw new InvalidOperationException("A network session needs a signed-in gamer.");
            }
            return Gamer.SignedInGamers[0];
        }

        private NetworkGamer Add(NetworkSession side)
        {
            NetworkGamer gamer = new NetworkGamer(this, side, side.localGamers[0].Gamertag);
            gamers.Add(side, gamer);
            allGamers.Add(gamer);
            remoteGamers.Add(gamer);
            return gamer;
        }

        private void Remove(NetworkSession side)
        {
            NetworkGamer gamer = gamers[side];
            gamers.Remove(side);
            allGamers.Remove(gamer);
            remoteGamers.Remove(gamer);
            if (GamerLeft != null)
            {
                GamerLeft(this, new GamerLeftEventArgs(gamer));
            }
        }

        private void RaiseJoined(NetworkGamer gamer)
        {
            if (GamerJoined != null)
            {
                GamerJoined(this, new GamerJoinedEventArgs(gamer));
            }
        }

        private void End(NetworkSessionEndReason reason)
        {
            if (SessionEnded != null)
            {
                SessionEnded(this, new NetworkSessionEndedEventArgs(reason));
            }
        }
    }
}
