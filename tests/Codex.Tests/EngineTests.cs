/*
 * Unit tests that drive engine parts directly, without running the game loop: a fade from one game
 * state to another, drawing of child objects, highscores saved to files and read back, and the
 * trace logger. Tests build their own Game and GameContext where they need them. Those that touch
 * the disk work in temporary paths and delete them in finally blocks, even when an assertion
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Codex.Tests
{
    public class EngineTests
    {
        /// <summary>
        /// All four times get the same span, so the GameTime constructor's argument order does not
        /// matter. Transition.Draw reads only ElapsedGameTime.
        /// </summary>
        private static GameTime Frame(double seconds)
        {
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            return new GameTime(elapsed, elapsed, elapsed, elapsed);
        }

        private static Highscore Score(string gamer, long score, bool isLocal)
        {
            // The timestamp grows by one minute per point, so each score gets its own When. The
            // aggregation check can then tell which record's time was kept.
            return new Highscore { Gamer = gamer, Score = score, When = new DateTime(2010, 8, 8).AddMinutes(score), Message = "", IsLocal = isLocal };
        }

        [Fact]
        public void FadeTransitionSetsItsStateOnceAndEnds()
        {
            Game game = new Game();
            // LoadContent asks this content manager for Images\Black, which is resolved against
            // this root.
            game.Content.RootDirectory = "Content";
            GameContext context = new GameContext(game);
            ((IGraphicsDeviceManager)context.Graphics).CreateDevice();
            // The device created on the line before gives game.GraphicsDevice a value for this
            // SpriteBatch and for the viewport that Transition.Draw reads.
            context.SpriteBatch = new SpriteBatch(game.GraphicsDevice);
            context.State = GameState.MainMenu;
            Transition transition = new Transition(context);
            transition.LoadContent();

            // The second call finds IsTransitioning already true, because direction is 1. It is
            // ignored, so the target stays Options rather than Credits.
            transition.FadeTransition(GameState.Options);
            transition.FadeTransition(GameState.Credits);
            Assert.True(transition.IsTransitioning);
            Assert.Equal(GameState.Options, transition.TransitionInProgress);

            bool changedMidway = false;
            // At 0.05 s a frame and FadeSeconds 0.5, alpha moves 0.1 a frame. It reaches 1 after
            // about ten frames, when the state switches, and fades back to 0 about ten frames
            // later. Thirty frames leave slack for float rounding.
            for (int i = 0; i < 30; i++)
            {
                // Draw paints through the shared SpriteBatch while alpha > 0, so each call has to
                // sit inside a Begin/End pair.
                context.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                transition.Draw(Frame(0.05));
                context.SpriteBatch.End();
                // This is true only on frames after the switch to Options and before the fade-in
                // ends. It proves the state changes halfway through and not at the start or the
                // end.
                changedMidway |= context.State == GameState.Options && transition.IsTransitioning;
                if (i == 3)
                {
                    // At the fourth frame alpha is about 0.4, still fading out, so the old state
                    // must remain.
                    Assert.Equal(GameState.MainMenu, context.State);
                }
            }

            Assert.True(changedMidway);
            Assert.False(transition.IsTransitioning);
            Assert.Equal(GameState.NoOp, transition.TransitionInProgress);
            Assert.Equal(GameState.Options, context.State);
        }

        private class Parent : BaseGameObject
        {
            public Parent(GameContext context, IGameObject child)
                : base(Vector2.Zero, context)
            {
                // The child is put straight into the protected child list, with no textures of its
                // own added.
                childList.Add(child);
            }
        }

        private class Child : BaseGameObject
        {
            public int Draws;

            public Child(GameContext context)
                : base(Vector2.Zero, context) { }

            public override void Draw(GameTime gameTime)
            {
                Draws++;
            }
        }

        /// <summary>
        /// The parent has no textures, and its Draw must still reach the child exactly once.
        /// </summary>
        [Fact]
        public void ChildrenAreDrawnEvenWithoutTexturesToDrawThemAfter()
        {
            GameContext context = new GameContext(new Game());
            Child child = new Child(context);
            Parent parent = new Parent(context, child);
            parent.LoadContent();

            parent.Draw(Frame(0.05));

            Assert.Equal(1, child.Draws);
        }

        [Fact]
        public void SavedScoresReadBackAndAggregate()
        {
            // A fresh GUID folder keeps runs apart and is removed with all its files in finally.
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
                // A trailing line that is not a score. The counts below still expect only the real
                // records, so reading has to get past it.
                File.AppendAllText(remotePath, "not a score\n");
                StorageUtil<Highscore>.SaveLocalHighscoreToFile(localPath, saved);

                LeaderboardContext<Highscore> board = new LeaderboardContext<Highscore>();
                // The remote file is read with false and the local file with true. Ann is expected
                // in both files, hence two entries. Bob is in the remote list and in the saved
                // dictionary but must end with one entry, which is not local.
                StorageUtil<Highscore>.ReadHighscoreFileFromStorageContainer(remotePath, false, board.UserHighscores);
                StorageUtil<Highscore>.ReadHighscoreFileFromStorageContainer(localPath, true, board.UserHighscores);
                Assert.Equal(2, board.UserHighscores["Ann"].Count);
                Assert.Single(board.UserHighscores["Bob"]);
                Assert.False(board.UserHighscores["Bob"][0].IsLocal);

                // Aggregation is expected to leave one row per gamer, highest first. Ann's 500
                // comes first, local, with her own timestamp. Bob's 300 follows as a remote score.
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

        [Fact]
        public void LoggerWritesTraceLinesToItsFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Until disposal the logger is expected to pick up Trace output. A line written
                // after Dispose must not reach the file.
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
    }
}
