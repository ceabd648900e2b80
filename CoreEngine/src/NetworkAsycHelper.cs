using System;
using System.Collections.Generic;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Core.Engine
{
    /// <summary>
    /// Trades high scores with other consoles over System Link: finds, joins or hosts a session and sends and receives the scores.
    /// </summary>
    public class NetworkAsycHelper<T> where T : IStorableHighscore, new()
    {
        /// <summary>
        /// Maximum gamers passed to BeginCreate for a hosted session.
        /// </summary>
        private const int MaxGamers = 31;
        /// <summary>
        /// Both host and joiner leave a session once it has run this long.
        /// </summary>
        private const double SessionTimeLimitSeconds = 30;

        /// <summary>
        /// Starts the find, create or join that the context's NetworkActionState says.
        /// </summary>
        public static void Connect(NetworkSessionContext<T> context)
        {
            // Any other state leaves AsyncResult unchanged.
            switch (context.NetworkActionState)
            {
                case NetworkActionState.Find:
                    // One local gamer; only sessions whose properties match the identifier are
                    // found.
                    context.AsyncResult = NetworkSession.BeginFind(NetworkSessionType.SystemLink, 1, context.NetworkSessionIdentifier, null, null);
                    break;
                case NetworkActionState.Create:
                    context.AsyncResult = BeginCreate(context);
                    break;
                case NetworkActionState.Join:
                    context.AsyncResult = NetworkSession.BeginJoin(context.ActiveAvailableNetworkSession, null, null);
                    break;
            }
        }

        /// <summary>
        /// Ends the find and joins a session of a host not met before, or else hosts one.
        /// </summary>
        public static void FindCompleted(NetworkSessionContext<T> context, List<T> aggregate)
        {
            foreach (AvailableNetworkSession available in NetworkSession.EndFind(context.AsyncResult))
            {
                // Hosts already exchanged with are skipped, so each round reaches a console not
                // met before.
                if (!context.PreviousHostsDictionary.ContainsKey(available.HostGamertag))
                {
                    context.NetworkActionState = NetworkActionState.Join;
                    context.ActiveAvailableNetworkSession = available;
                    context.AsyncResult = NetworkSession.BeginJoin(available, null, null);
                    return;
                }
            }

            // No new host was found, so this console hosts and waits for others.
            context.NetworkActionState = NetworkActionState.Create;
            context.AsyncResult = BeginCreate(context);
        }

        /// <summary>
        /// Ends the join, notes its host and queues a copy of the aggregate scores for it.
        /// </summary>
        public static void JoinCompleted(NetworkSessionContext<T> context, List<T> aggregate)
        {
            //back to Find even when the join fails
            context.NetworkActionState = NetworkActionState.Find;
            context.CurrentNetworkSession = NetworkSession.EndJoin(context.AsyncResult);
            NetworkGamer host = context.CurrentNetworkSession.Host;
            // Recorded so FindCompleted never joins this host again.
            context.PreviousHostsDictionary[host.Gamertag] = true;
            // A new list, so later changes to aggregate don't change what is sent; the scores
            // themselves are shared.
            context.ToSendDictionary[host] = new List<T>(aggregate);
            context.AsyncResult = null;
        }

        /// <summary>
        /// Ends the create.
        /// </summary>
        public static void CreateCompleted(NetworkSessionContext<T> context)
        {
            context.NetworkActionState = NetworkActionState.Find;
            context.CurrentNetworkSession = NetworkSession.EndCreate(context.AsyncResult);
            context.AsyncResult = null;
        }

        /// <summary>
        /// Updates the session, reads the scores that arrive into userHighscores, ends the session when it is done
        /// and otherwise sends the queued scores.
        /// </summary>
        public static void HandleSendReceiveData(NetworkSessionContext<T> context, Dictionary<string, List<T>> userHighscores, EventHandler<NetworkSessionEndedEventArgs> sessionEnded)
        {
            NetworkSession session = context.CurrentNetworkSession;
            if (session == null)
            {
                return;
            }

            session.Update();
            // Checked on context, not the local copy, which still holds the old reference.
            if (context.CurrentNetworkSession == null)
            {//ended by its SessionEnded event
                return;
            }

            // Sessions are created and found with one local gamer, so only the first is used.
            LocalNetworkGamer gamer = session.LocalGamers[0];
            while (gamer.IsDataAvailable)
            {
                NetworkGamer sender;
                gamer.ReceiveData(context.PacketReader, out sender);
                T score = new T();
                // Each packet starts with a version byte; packets of another version, or that fail
                // to read, are dropped.
                if (context.PacketReader.ReadByte() != NetworkSessionContext<T>.Version || !score.Read(context.PacketReader))
                {
                    continue;
                }

                // Marked remote so SaveLocalHighscoreToFile doesn't store it as this console's
                // own.
                score.IsLocal = false;
                List<T> scores;
                if (!userHighscores.TryGetValue(score.Gamer, out scores))
                {
                    scores = new List<T>();
                    userHighscores.Add(score.Gamer, scores);
                }
                scores.Add(score);
            }

            //a joiner is done once it has sent what it had queued
            if (context.DisconnectAll || context.SessionDurationSeconds > SessionTimeLimitSeconds || (!session.IsHost && context.ToSendDictionary.Count == 0))
            {
                // Raises the caller's handler as if the session had ended; nothing is sent this
                // frame.
                sessionEnded(session, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.Disconnected));
                return;
            }

            foreach (KeyValuePair<NetworkGamer, List<T>> pair in context.ToSendDictionary)
            {
                foreach (T score in pair.Value)
                {
                    // Version byte first, matching what the receiving side reads.
                    context.PacketWriter.Write(NetworkSessionContext<T>.Version);
                    score.Write(context.PacketWriter);
                    gamer.SendData(context.PacketWriter, SendDataOptions.ReliableInOrder, pair.Key);
                }
            }
            // Each score is sent once; for a joiner the empty queue ends the session on the next
            // call.
            context.ToSendDictionary.Clear();
        }

        /// <summary>
        /// Adds the frame's time to SessionDurationSeconds while there is a session.
        /// </summary>
        public static void UpdateSessionDuration(NetworkSessionContext<T> context, GameTime gameTime)
        {
            if (context.CurrentNetworkSession != null)
            {
                // Real time, so the limit holds even when the game runs slowly.
                context.SessionDurationSeconds += gameTime.ElapsedRealTime.TotalSeconds;
            }
        }

        /// <summary>
        /// Leaves and disposes any session and clears what is under way or queued.
        /// </summary>
        public static void StopImmediately(NetworkSessionContext<T> context)
        {
            // A pending find has no session to close.
            if (context.AsyncResult != null && context.NetworkActionState != NetworkActionState.Find)
            {//a create or join under way opens a session that has to be left too
                context.CurrentNetworkSession = context.NetworkActionState == NetworkActionState.Create ? NetworkSession.EndCreate(context.AsyncResult) : NetworkSession.EndJoin(context.AsyncResult);
            }
            if (context.CurrentNetworkSession != null)
            {
                context.CurrentNetworkSession.Dispose();
                context.CurrentNetworkSession = null;
            }
            context.AsyncResult = null;
            context.ToSendDictionary.Clear();
        }

        private static IAsyncResult BeginCreate(NetworkSessionContext<T> context)
        {
            // System Link, one local gamer, MaxGamers total, no private slots.
            return NetworkSession.BeginCreate(NetworkSessionType.SystemLink, 1, MaxGamers, 0, context.NetworkSessionIdentifier, null, null);
        }
    }
}
