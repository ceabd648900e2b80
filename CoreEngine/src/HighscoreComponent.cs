/*
 * Game component that keeps a high-score table in sync between local storage and peer network
 * sessions. Each Update first advances session timing and runs a disk pass in UpdateDisk when a
 * load or save is pending. It then either counts down a back-off timer or drives connection and
 * score exchange through NetworkAsycHelper. The three context objects hold the shared state:
 * scores in the leaderboard context, file flags in the storage context, and session, send queues
 * and back-off in the network context. Session events and SetNewScore change these flags, and the
 * next Update acts on them. Initialize requires a GamerServicesComponent in the game.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;

namespace Core.Engine
{
    public class HighscoreComponent : GameComponent
    {
        /// <summary>
        /// Storage state shared with the disk pass; LeaderboardUtil.ClearHighscores takes it to
        /// flag a reset of the score files.
        /// </summary>
        public StorageContext StorageContext
        {
            get { return m_storageContext; }
        }

        /// <summary>
        /// Becomes true after UpdateDisk has read and rewritten both score files without an
        /// exception.
        /// </summary>
        public bool HasReadFile
        {
            get { return m_storageContext.HasReadFile; }
        }

        /// <summary>
        /// Set after each disk pass and each session end to whether the network context has any
        /// previous hosts recorded.
        /// </summary>
        public bool HasReadNetwork
        {
            get { return m_NetworkSessionContext.HasReadNetwork; }
        }

        /// <summary>
        /// Holds the current session, the pending async result, the back-off timer and the
        /// per-gamer send queue; the constructor starts it in the Find state.
        /// </summary>
        private NetworkSessionContext<Highscore> m_NetworkSessionContext;
        /// <summary>
        /// UserHighscores maps a gamertag to that gamer's scores; AggregateHighscores is the
        /// merged, sorted and trimmed view returned to callers and queued for peers.
        /// </summary>
        private LeaderboardContext<Highscore> m_LeaderBoardContext;
        private StorageContext m_storageContext;

        /// <summary>
        /// Throttles give time of last object of ONE gamer to connect
        /// </summary>
        public event HighscoresChanged<Highscore> HighscoresChanged;

        private GameContext gameContext;
        private bool stopThread;

        /// <summary>
        /// The identifier and title are only stored here; no connection or file access happens
        /// until Update runs.
        /// </summary>
        public HighscoreComponent(Game g, NetworkSessionProperties identifier, string title, GameContext context)
            : base(g)
        {
            m_NetworkSessionContext = new NetworkSessionContext<Highscore>();
            m_storageContext = new StorageContext();
            m_LeaderBoardContext = new LeaderboardContext<Highscore>();

            m_NetworkSessionContext.NetworkSessionIdentifier = identifier;
            m_storageContext.TitleName = title;
            m_NetworkSessionContext.NetworkActionState = NetworkActionState.Find;
            gameContext = context;
        }

        //testing signal only, not for use
        private void UpdateThreadMethod()
        {
            while (!stopThread)
            {
                try
                {
                    if (m_NetworkSessionContext.BackOffTimeSeconds <= 0)
                    {
                        HandleAsyncConnections(m_NetworkSessionContext);
                        NetworkAsycHelper<Highscore>.HandleSendReceiveData(m_NetworkSessionContext, m_LeaderBoardContext.UserHighscores, this.session__SessionEnded);
                    }
                    else
                    {
                        System.Threading.Thread.Sleep(350);
                    }
                }
                catch (System.Exception e)
                {
                    Trace.WriteLine(string.Format("HighscoreComponent UpdateThreadMethod():{0}", e.Message));
                    System.Threading.Thread.Sleep(3000);
                }           
            }
        }

        /// <summary>
        /// Copies the merged table into the caller's array and returns how many slots hold real
        /// scores; the remaining slots are set to default.
        /// </summary>
        public int GetHighScores(Highscore[] space)
        {
            return LeaderboardUtil<Highscore>.GetObjects(m_LeaderBoardContext.AggregateHighscores, space);
        }

        /// <summary>
        /// Copies only this player's own scores, looked up by gamertag ("Anonymous" when no
        /// signed-in gamer has that index); a missing entry is created empty as a side effect.
        /// </summary>
        public int GetHighScores(Highscore[] space, PlayerIndex player)
        {
            return LeaderboardUtil<Highscore>.GetObjects(LeaderboardUtil<Highscore>.GetPlayerHighScores(m_LeaderBoardContext.UserHighscores, player), space);
        }

        /// <summary>
        /// Returns the first element the filter accepts, converted with as, so a match that is not
        /// a GameComponent yields null just like no match.
        /// </summary>
        public static GameComponent Find<A>(System.Collections.Generic.IEnumerable<A> collection, FilterFunc<A> func)
            where A : class
        {
            foreach (A a in collection)
            {
                if (func(a))
                {
                    return a as GameComponent;
                }
            }
            return null;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Signed-in gamers and network sessions depend on gamer services, so the component
            // fails fast during Initialize when that component is absent.
            if (Find(Game.Components, FilterGamerServicesComponent) == null)
            {
                throw new System.InvalidOperationException("You must add the GamerServicesComponent to your component collection.");
            }
        }

        private static bool FilterGamerServicesComponent(IGameComponent gc)
        {
            return gc as GamerServicesComponent != null;
        }

        /// <summary>
        /// Network activity is stopped before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            NetworkAsycHelper<Highscore>.StopImmediately(m_NetworkSessionContext);
            stopThread = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Disabling stops the session at once; HandleAsyncConnections checks Enabled, so no
        /// reconnect is started until the component is enabled again.
        /// </summary>
        protected override void OnEnabledChanged(object sender, System.EventArgs args)
        {
            base.OnEnabledChanged(sender, args);
            if (!Enabled)
            {
                NetworkAsycHelper<Highscore>.StopImmediately(m_NetworkSessionContext);
            }
        }

        /// <summary>
        /// Dispatches on the state the finished operation was started in. A joined session only
        /// needs SessionEnded, while a created session also gets GamerJoined and GamerLeft so
        /// scores can be queued for each peer and dropped when it leaves. The helper call comes
        /// first because the handlers are attached to CurrentNetworkSession right after it.
        /// </summary>
        private void HandleAsyncCompleted(NetworkSessionContext<Highscore> networkSessionContext)
        {
            if (networkSessionContext.NetworkActionState == NetworkActionState.Join)
            {
                NetworkAsycHelper<Highscore>.JoinCompleted(networkSessionContext, m_LeaderBoardContext.AggregateHighscores);
                networkSessionContext.CurrentNetworkSession.SessionEnded += session__SessionEnded;
            }
            else if (networkSessionContext.NetworkActionState == NetworkActionState.Create)
            {
                NetworkAsycHelper<Highscore>.CreateCompleted(networkSessionContext);
                networkSessionContext.CurrentNetworkSession.GamerJoined += session__GamerJoined;
                networkSessionContext.CurrentNetworkSession.GamerLeft += session__GamerLeft;
                networkSessionContext.CurrentNetworkSession.SessionEnded += session__SessionEnded;
            }
            else if (networkSessionContext.NetworkActionState == NetworkActionState.Find)
            {
                // A finished search receives the aggregate scores; no session events are attached
                // in this state.
                NetworkAsycHelper<Highscore>.FindCompleted(networkSessionContext, m_LeaderBoardContext.AggregateHighscores);
            }
        }

    
        /// <summary>
        /// Per frame: session duration, then the disk pass, then networking. The back-off timer
        /// counts down in real time. For example, after a session end sets it to 5, at about 0.0167
        /// seconds per frame roughly 300 frames pass before connections are tried again. A slightly
        /// negative value still counts as expired.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            NetworkAsycHelper<Highscore>.UpdateSessionDuration(m_NetworkSessionContext, gameTime);
            
            // Called every frame but does work only while FirstUserLoad or DataReadyForSave is
            // set.
            UpdateDisk(m_storageContext, m_LeaderBoardContext, m_NetworkSessionContext);

            base.Update(gameTime);
           
            if (m_NetworkSessionContext.BackOffTimeSeconds > 0)
            {
                m_NetworkSessionContext.BackOffTimeSeconds -= (float)gameTime.ElapsedRealTime.TotalSeconds;
            }
            else
            {
                // Connection handling and send/receive share the same expiry check, so neither
                // runs while backing off.
                HandleAsyncConnections(m_NetworkSessionContext);
                NetworkAsycHelper<Highscore>.HandleSendReceiveData(m_NetworkSessionContext, m_LeaderBoardContext.UserHighscores, this.session__SessionEnded);
            }
        }

        /// <summary>
        /// A connect starts only when the component is enabled, no session exists and no async
        /// operation is pending, so at most one connect is in flight. A completed async result is
        /// processed in the same call.
        /// </summary>
        private void HandleAsyncConnections(NetworkSessionContext<Highscore> networkSessionContext)
        {
            try
            {
                //in event host/client are back-off, except if we still have a stale connection
                if (Enabled && networkSessionContext.CurrentNetworkSession == null && networkSessionContext.AsyncResult == null)
                {//we can (re)connect
                    NetworkAsycHelper<Highscore>.Connect(networkSessionContext);
                }

                //still performing a connect OR have been oonected and need to update
                if (networkSessionContext.AsyncResult != null && networkSessionContext.AsyncResult.IsCompleted)
                {//should never happen, but to catch up...
                    HandleAsyncCompleted(networkSessionContext);
                }
            }
            catch (System.Exception e)
            {
                // Any failure drops the session and the pending result so the next attempt starts
                // from a fresh connect, and it is delayed by 15 seconds.
                networkSessionContext.AsyncResult = null;
                networkSessionContext.CurrentNetworkSession = null;
                Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, e.Message));
                networkSessionContext.BackOffTimeSeconds = 15;
                //XNA really hates things when network sessions are allowed to end, so we will go back off
            }
        }

        /// <summary>
        /// Disposes the finished session, rebuilds the merged table from whatever scores were
        /// received and passes the top score to listeners. The send queue is cleared and a 5 second
        /// back-off is set even when no session was present.
        /// </summary>
        private void session__SessionEnded(object sender, NetworkSessionEndedEventArgs e)
        {
            Trace.WriteLine(string.Format("{0}: SessionEnded", NetworkSessionContext<Highscore>.HostType));
            if (m_NetworkSessionContext.CurrentNetworkSession != null)
            {
                m_NetworkSessionContext.SessionDurationSeconds = 0;

                // Clears the disconnect request that SetNewScore raises, since the session is
                // being disposed here anyway.
                m_NetworkSessionContext.DisconnectAll = false;
                m_NetworkSessionContext.CurrentNetworkSession.Dispose();
                m_NetworkSessionContext.CurrentNetworkSession = null;
                m_NetworkSessionContext.ActiveAvailableNetworkSession = null;

                LeaderboardUtil<Highscore>.AggregateScores(m_LeaderBoardContext);
                m_NetworkSessionContext.HasReadNetwork = m_NetworkSessionContext.PreviousHostsDictionary.Count > 0;
                // Only the first aggregate score, the top one after sorting, is passed, and
                // nothing is raised when the table is empty.
                if (this.HighscoresChanged != null && m_LeaderBoardContext.AggregateHighscores.Count > 0)
                {//we *have* to throttle or we can get modified collecion issues on UI if more than one game does this
                    this.HighscoresChanged(this, m_LeaderBoardContext.AggregateHighscores[0]);
                }
            }
            //always delete stale information not sent
            m_NetworkSessionContext.ToSendDictionary.Clear();
            m_NetworkSessionContext.BackOffTimeSeconds = 5;
        }

        /// <summary>
        /// Drops any scores still queued for the departing gamer and marks data for saving, so the
        /// next Update rewrites both score files.
        /// </summary>
        private void session__GamerLeft(object sender, GamerLeftEventArgs e)
        {
            Trace.WriteLine(string.Format("{0}: GamerLeft: {1}", NetworkSessionContext<Highscore>.HostType, e.Gamer.Gamertag));
            if (m_NetworkSessionContext.ToSendDictionary.ContainsKey(e.Gamer))
            {
                m_NetworkSessionContext.ToSendDictionary.Remove(e.Gamer);
            }
            m_storageContext.DataReadyForSave = true;
        }

        /// <summary>
        /// On a hosted session, queues a snapshot of the merged table for each newly joined gamer
        /// other than the host.
        /// </summary>
        private void session__GamerJoined(object sender, GamerJoinedEventArgs e)
        {
            //setup voice and do not send, not configured yet anyway
            if (!e.Gamer.IsLocal)
            {
                // Voice sending from every local gamer to the new remote gamer is turned off.
                foreach (LocalNetworkGamer gamer in m_NetworkSessionContext.CurrentNetworkSession.LocalGamers)
                {
                    gamer.EnableSendVoice(e.Gamer, false);
                }
            }

            Trace.WriteLine(string.Format("{0}: GamerJoined: {1}", NetworkSessionContext<Highscore>.HostType, e.Gamer.Gamertag));

            //ignore host, s/b local
            if (e.Gamer == m_NetworkSessionContext.CurrentNetworkSession.LocalGamers[0])
            {
                // The first local gamer is the host itself and is sent no scores.
                return;
            }

            {
                // InsertRange copies the references into a new list, so later rebuilds of
                // AggregateHighscores do not change what is queued. Dictionary.Add throws if this
                // gamer already has a queue entry.
                List<Highscore> scores = new List<Highscore>();
                //add to ToSendDictionary first
                scores.InsertRange(0, m_LeaderBoardContext.AggregateHighscores);
                m_NetworkSessionContext.ToSendDictionary.Add(e.Gamer, scores);
            }
        }

        /// <summary>
        /// Adds the score to the player's own list, creating the list if missing, and marks data
        /// for saving. It also zeroes the back-off, sets DisconnectAll to request that current
        /// sessions drop, and clears the previous-host record.
        /// </summary>
        public void SetNewScore(PlayerIndex player, Highscore highscoreObject)
        {
            List<Highscore> myScores = LeaderboardUtil<Highscore>.GetPlayerHighScores(m_LeaderBoardContext.UserHighscores, player);
            myScores.Add(highscoreObject);
            m_storageContext.DataReadyForSave = true;
            m_NetworkSessionContext.BackOffTimeSeconds = 0;
            m_NetworkSessionContext.DisconnectAll = true;
            m_NetworkSessionContext.PreviousHostsDictionary.Clear();
        }

        /// <summary>
        /// Loads and saves both score files in one pass. Remote scores are read with the local flag
        /// false and local ones with true, both into the same per-gamer dictionary. Everything is
        /// then aggregated, listeners are told, and both files are rewritten. When ClearHighscores
        /// has set ClearOne, the reads are skipped so the emptied data overwrites the files.
        /// </summary>
        private void UpdateDisk(StorageContext storageContext, LeaderboardContext<Highscore> leaderBoardContext, NetworkSessionContext<Highscore> networkSessionContext)
        {
            if (storageContext.FirstUserLoad || storageContext.DataReadyForSave)
            {
                // A device that has been disconnected is forgotten so that a new one is requested
                // below.
                if (storageContext.StorageDevice != null && !storageContext.StorageDevice.IsConnected)
                {
                    storageContext.StorageDevice = null;
                }

                if (storageContext.StorageDevice == null)
                {
                    // With no device, this frame only requests one; the flags stay set, so reading
                    // and saving happen on a later Update once a device is present.
                    StorageUtil<Highscore>.SetStorageDevice(storageContext);
                }
                else
                {
                    try
                    {
                        using (StorageContainer container = storageContext.StorageDevice.OpenContainer(storageContext.TitleName))
                        {
                            string fullPath = System.IO.Path.Combine(container.Path, StorageContext.RemoteScoresFileName);
                            //data is refreshed anyway
                            if (System.IO.File.Exists(fullPath) && !storageContext.ClearOne)
                            {
                                StorageUtil<Highscore>.ReadHighscoreFileFromStorageContainer(fullPath, false, leaderBoardContext.UserHighscores);
                            }

                            fullPath = System.IO.Path.Combine(container.Path, StorageContext.LocalScoresFileName);
                            if (System.IO.File.Exists(fullPath) && !storageContext.ClearOne)
                            {
                                StorageUtil<Highscore>.ReadHighscoreFileFromStorageContainer(fullPath, true, leaderBoardContext.UserHighscores);
                            }

                            LeaderboardUtil<Highscore>.AggregateScores(leaderBoardContext);
                            networkSessionContext.HasReadNetwork = networkSessionContext.PreviousHostsDictionary.Count > 0;
                            if (this.HighscoresChanged != null && leaderBoardContext.AggregateHighscores.Count > 0)
                            {//we *have* to throttle or we can get exceptions on UI enumeration in event collection modified
                                this.HighscoresChanged(this, leaderBoardContext.AggregateHighscores[0]);
                            }

                            // The remote file receives the merged table, while the local file
                            // receives the whole per-gamer dictionary.
                            fullPath = System.IO.Path.Combine(container.Path, StorageContext.RemoteScoresFileName);
                            StorageUtil<Highscore>.SaveHighscoreRemoteToFile(fullPath, leaderBoardContext.AggregateHighscores);
                            fullPath = System.IO.Path.Combine(container.Path, StorageContext.LocalScoresFileName);
                            StorageUtil<Highscore>.SaveLocalHighscoreToFile(fullPath, leaderBoardContext.UserHighscores);

                            // Clearing both triggers stops further disk passes until SetNewScore,
                            // GamerLeft or ClearHighscores sets DataReadyForSave again.
                            storageContext.FirstUserLoad = false;
                            storageContext.DataReadyForSave = false;
                            storageContext.HasReadFile = true;
                            storageContext.ClearOne = false;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Trace.WriteLine(string.Format("{0}: {1}", NetworkSessionContext<Highscore>.HostType, e.Message));
                        // On failure the device is dropped and both triggers are cleared, so the
                        // pass waits for another change to set DataReadyForSave before running
                        // again.
                        storageContext.StorageDevice = null;
                        storageContext.FirstUserLoad = false;
                        storageContext.DataReadyForSave = false;
                    }
                }
            }
        }
    }
}
