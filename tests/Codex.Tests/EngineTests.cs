using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace Codex.Tests
{
    public class EngineTests
    {
        private static GameTime Frame(double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            return new GameTime(elapsed, elapsed, elapsed, elapsed);
        }

        private static Highscore Score(string gamer, long score, bool isLocal)
        {
            return new Highscore { Gamer = gamer, Score = score, When = new DateTime(2010, 8, 8).AddMinutes(score), Message = "", IsLocal = isLocal };
        }

        [Fact]
        public void FadeTransitionSetsItsStateOnceAndEnds()
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            GameContext context = new GameContext(game);
            ((IGraphicsDeviceManager)context.Graphics).CreateDevice();
            context.SpriteBatch = new SpriteBatch(game.GraphicsDevice);
            context.State = GameState.MainMenu;
            Transition transition = new Transition(context);
            transition.LoadContent();

            transition.FadeTransition(GameState.Options);
            transition.FadeTransition(GameState.Credits);
            Assert.True(transition.IsTransitioning);
            Assert.Equal(GameState.Options, transition.TransitionInProgress);

            bool changedMidway = false;
            for (int i = 0; i < 30; i++)
            {
                context.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                transition.Draw(Frame(0.05));
                context.SpriteBatch.End();
                changedMidway |= context.State == GameState.Options && transition.IsTransitioning;
                if (i == 3)
                {
                    Assert.Equal(GameState.MainMenu, context.State);
                }
            }

            Assert.True(changedMidway);
            Assert.False(transition.IsTransitioning);
            Assert.Equal(GameState.NoOp, transition.TransitionInProgress);
            Assert.Equal(GameState.Options, context.State);
            Assert.Equal(GameState.MainMenu, context.PreviousState);

            context.State = GameState.Options;
            Assert.Equal(GameState.MainMenu, context.PreviousState);
            context.State = GameState.Credits;
            Assert.Equal(GameState.Options, context.PreviousState);
        }

        [Fact]
        public void SavedScoresReadBackAndAggregate()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            string remotePath = Path.Combine(dir, StorageContext.RemoteScoresFileName);
            string localPath = Path.Combine(dir, StorageContext.LocalScoresFileName);
            try
            {
                Highscore mine = Score("Ann", 500, true);
                Highscore theirs = Score("Bob", 300, false);
                Dictionary<string, List<Highscore>> saved = new Dictionary<string, List<Highscore>>();
                saved["Ann"] = new List<Highscore> { mine };
                saved["Bob"] = new List<Highscore> { theirs };

                StorageUtil<Highscore>.SaveHighscoreRemoteToFile(remotePath, new List<Highscore> { mine, theirs });
                File.AppendAllText(remotePath, "not a score\n");
                StorageUtil<Highscore>.SaveLocalHighscoreToFile(localPath, saved);

                LeaderboardContext<Highscore> board = new LeaderboardContext<Highscore>();
                StorageUtil<Highscore>.ReadHighscoreFileFromStorageContainer(remotePath, false, board.UserHighscores);
                StorageUtil<Highscore>.ReadHighscoreFileFromStorageContainer(localPath, true, board.UserHighscores);
                Assert.Equal(2, board.UserHighscores["Ann"].Count);
                Assert.Single(board.UserHighscores["Bob"]);
                Assert.False(board.UserHighscores["Bob"][0].IsLocal);

                LeaderboardUtil<Highscore>.AggregateScores(board);
                Assert.Equal(2, board.AggregateHighscores.Count);
                Assert.Equal("Ann", board.AggregateHighscores[0].Gamer);
                Assert.True(board.AggregateHighscores[0].IsLocal);
                Assert.Equal(mine.When, board.AggregateHighscores[0].When);
                Assert.Equal(300, board.AggregateHighscores[1].Score);
                Assert.False(board.AggregateHighscores[1].IsLocal);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        private static void Step(NetworkSessionContext<Highscore> context, LeaderboardContext<Highscore> board, EventHandler<NetworkSessionEndedEventArgs> ended, EventHandler<GamerJoinedEventArgs> joined)
        {
            if (context.CurrentNetworkSession == null && context.AsyncResult == null)
            {
                NetworkAsycHelper<Highscore>.Connect(context);
            }
            if (context.AsyncResult != null && context.AsyncResult.IsCompleted)
            {
                if (context.NetworkActionState == NetworkActionState.Join)
                {
                    NetworkAsycHelper<Highscore>.JoinCompleted(context, board.AggregateHighscores);
                }
                else if (context.NetworkActionState == NetworkActionState.Create)
                {
                    NetworkAsycHelper<Highscore>.CreateCompleted(context);
                    context.CurrentNetworkSession.GamerJoined += joined;
                }
                else
                {
                    NetworkAsycHelper<Highscore>.FindCompleted(context, board.AggregateHighscores);
                }
            }
            NetworkAsycHelper<Highscore>.HandleSendReceiveData(context, board.UserHighscores, ended);
        }

        [Fact]
        public void HostAndJoinerTradeScoresOverSystemLink()
        {
            Guide.ShowSignIn(1, true);
            NetworkSessionContext<Highscore> host = new NetworkSessionContext<Highscore>();
            NetworkSessionContext<Highscore> joiner = new NetworkSessionContext<Highscore>();
            host.NetworkActionState = joiner.NetworkActionState = NetworkActionState.Find;
            LeaderboardContext<Highscore> hostBoard = new LeaderboardContext<Highscore>();
            LeaderboardContext<Highscore> joinerBoard = new LeaderboardContext<Highscore>();
            hostBoard.AggregateHighscores.Add(Score("Hosting", 700, true));
            joinerBoard.AggregateHighscores.Add(Score("Joining", 400, true));

            List<string> ended = new List<string>();
            EventHandler<NetworkSessionEndedEventArgs> hostEnded = (s, e) => { ended.Add("host"); NetworkAsycHelper<Highscore>.StopImmediately(host); };
            EventHandler<NetworkSessionEndedEventArgs> joinerEnded = (s, e) => { ended.Add("joiner"); NetworkAsycHelper<Highscore>.StopImmediately(joiner); };
            EventHandler<GamerJoinedEventArgs> hostJoined = (s, e) =>
            {
                if (e.Gamer == host.CurrentNetworkSession.LocalGamers[0])
                {
                    return;
                }
                host.ToSendDictionary.Add(e.Gamer, new List<Highscore>(hostBoard.AggregateHighscores));
                // a packet of another version, which the joiner skips
                PacketWriter odd = new PacketWriter();
                odd.Write((byte)(NetworkSessionContext<Highscore>.Version + 1));
                Score("Odd", 900, false).Write(odd);
                host.CurrentNetworkSession.LocalGamers[0].SendData(odd, SendDataOptions.ReliableInOrder, e.Gamer);
            };

            try
            {
                for (int i = 0; i < 200 && host.CurrentNetworkSession == null; i++)
                {
                    Step(host, hostBoard, hostEnded, hostJoined);
                }
                Assert.NotNull(host.CurrentNetworkSession);

                for (int i = 0; i < 200 && !ended.Contains("joiner"); i++)
                {
                    Step(joiner, joinerBoard, joinerEnded, null);
                    Step(host, hostBoard, hostEnded, hostJoined);
                }

                Assert.Equal(new[] { "joiner" }, ended);
                Assert.Null(joiner.CurrentNetworkSession);
                Assert.Single(joiner.PreviousHostsDictionary);
                Assert.False(hostBoard.UserHighscores["Joining"][0].IsLocal);
                Assert.Equal(400, hostBoard.UserHighscores["Joining"][0].Score);
                Assert.Equal(700, joinerBoard.UserHighscores["Hosting"][0].Score);
                Assert.False(joinerBoard.UserHighscores.ContainsKey("Odd"));

                NetworkAsycHelper<Highscore>.UpdateSessionDuration(host, Frame(31));
                Step(host, hostBoard, hostEnded, hostJoined);
                Assert.Equal(new[] { "joiner", "host" }, ended);
            }
            finally
            {
                NetworkAsycHelper<Highscore>.StopImmediately(host);
                NetworkAsycHelper<Highscore>.StopImmediately(joiner);
            }
        }

        [Fact]
        public void LoggerWritesTraceLinesToItsFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                Logger logger = new Logger(path);
                Trace.WriteLine("engine test line");
                logger.Dispose();
                Trace.WriteLine("after dispose");

                string text = File.ReadAllText(path);
                Assert.Contains("engine test line", text);
                Assert.DoesNotContain("after dispose", text);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void Md5HashesAndVerifies()
        {
            const string fox = "The quick brown fox jumps over the lazy dog";
            Assert.Equal("9e107d9d372bb6826bd81d3542a419d6", MD5Util.getMd5Hash(fox));
            Assert.True(MD5Util.verifyMd5Hash(fox, "9E107D9D372BB6826BD81D3542A419D6"));
            Assert.False(MD5Util.verifyMd5Hash(fox, MD5Util.getMd5Hash(fox + ".")));
        }
    }
}
