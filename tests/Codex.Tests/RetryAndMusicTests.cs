/*
 * Checks the retry menus and the music options screen against a game context with a transition, a
 * music manager holding one in-game song, input managers and two fonts. The retry test selects
 * menu items by image name, then reads the resulting state and player flags. The music test points
 * HOME at a temporary folder of empty song files and builds a graphics device and sprite batch. It
 * then presses keys on the options screen and reads MediaPlayer and the song displayer. Everything
 * static that it changes, namely HOME, the MediaPlayer subscription and playback, is put back in
 * finally.
 */
using System;
using System.IO;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Codex.Tests
{
    public class RetryAndMusicTests
    {
        private static GameTime Frame(double seconds)
        {
            // All four times get the same span, so a frame reports the same elapsed time whichever
            // value a component reads.
            TimeSpan elapsed = TimeSpan.FromSeconds(seconds);
            return new GameTime(elapsed, elapsed, elapsed, elapsed);
        }

        private static GameContext NewContext(PlayerContext player, params GameState[] states)
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            GameContext context = new GameContext(game);
            context.Transition = new Transition(context);
            context.MusicManager = new MusicManager(context);
            // This song is what the music test expects to hear before any user playlist is chosen.
            context.MusicManager.Songs.Add(game.Content.Load<Song>(@"Audio\x"));
            foreach (GameState state in states)
            {
                context.InputManager[state] = new InputManager(context, player);
            }
            context.Fonts["AvQest18"] = game.Content.Load<SpriteFont>("AvQest18");
            context.Fonts["AvQest30"] = game.Content.Load<SpriteFont>("AvQest30");
            return context;
        }

        // A key press after the idle time that the input cool down asks for.
        private static void Press(BaseGameObject screen, EventHandler<InputEventArgs> handler)
        {
            screen.Update(Frame(0.5));
            handler(null, null);
        }

        [Fact]
        public void RetryScreensGoBackToThePuzzleOrToTheMainMenu()
        {
            PlayerContext player = new PlayerContext();
            GameContext context = NewContext(player, GameState.Retry, GameState.GoldRetry);
            PuzzleRetry puzzleRetry = new PuzzleRetry(new Vector2(665, 360), context, player);
            GoldRetry goldRetry = new GoldRetry(new Vector2(665, 360), context, player);
            puzzleRetry.LoadContent();
            goldRetry.LoadContent();

            context.State = GameState.Retry;
            puzzleRetry.GetMenuItemByName(@"Images\RM_Retry_Static").SelectAction(0);
            // Retry returns straight to Play without asking for a level reset.
            Assert.Equal(GameState.Play, context.State);
            Assert.False(player.ResetLevelRequested);

            context.State = GameState.Retry;
            puzzleRetry.GetMenuItemByName(@"Images\RM_MainMenu_Static").SelectAction(0);
            Assert.Equal(GameState.MainMenu, context.Transition.TransitionInProgress);
            // The main menu item starts a transition but leaves the state at Retry.
            Assert.Equal(GameState.Retry, context.State);

            player.IsTryingForGold = true;
            context.State = GameState.GoldRetry;
            goldRetry.GetMenuItemByName(@"Images\GR_RetryGold_Static").SelectAction(0);
            Assert.Equal(GameState.Play, context.State);
            // Retrying for gold asks for a level reset and keeps the gold attempt on.
            Assert.True(player.ResetLevelRequested);
            Assert.True(player.IsTryingForGold);

            // Cleared so that the Continue check below sees only what Continue does.
            player.ResetLevelRequested = false;
            context.State = GameState.GoldRetry;
            goldRetry.GetMenuItemByName(@"Images\GR_Continue_Static").SelectAction(0);
            Assert.Equal(GameState.Play, context.State);
            Assert.False(player.ResetLevelRequested);
            // Continue returns to Play with no reset and ends the gold attempt.
            Assert.False(player.IsTryingForGold);
        }

        [Fact]
        public void MusicOptionsPlayTheUsersPlaylistsAndTheSongNameShowsAndFades()
        {
            string home = Environment.GetEnvironmentVariable("HOME");
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // Per the assertions, each folder under Music acts as a playlist, and each song is
            // named by its file name without the extension.
            foreach (string file in new[] { "Calm/a1.mp3", "Calm/a2.mp3", "Loud/b1.mp3" })
            {
                string path = Path.Combine(dir, "Music", file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, new byte[0]);
            }
            Environment.SetEnvironmentVariable("HOME", dir);

            PlayerContext player = new PlayerContext();
            GameContext context = NewContext(player, GameState.MusicOptions);
            SongDisplayer songDisplayer = new SongDisplayer(context, new Vector2(640, 620));
            // MediaPlayer is static, so the handler is removed in finally to keep it from firing
            // in other tests.
            MediaPlayer.ActiveSongChanged += songDisplayer.ActiveSongChanged;
            try
            {
                ((IGraphicsDeviceManager)context.Graphics).CreateDevice();
                context.SpriteBatch = new SpriteBatch(context.Game.GraphicsDevice);
                context.State = GameState.MainMenu;
                context.State = GameState.MusicOptions;
                // Stopping first clears whatever was playing before the manager loads and plays
                // its own song.
                MediaPlayer.Stop();
                context.MusicManager.LoadContent();
                context.MusicManager.Play();
                songDisplayer.LoadContent();
                MusicOptionsScreen screen = new MusicOptionsScreen(new Vector2(640, 320), context, player);
                screen.LoadContent();

                // While the in-game music plays the playlist row changes nothing.
                Press(screen, screen.MoveUp);
                Press(screen, screen.MoveRight);
                Assert.Equal(@"Audio\x", MediaPlayer.Queue.ActiveSong.Name);

                Press(screen, screen.MoveDown);
                Press(screen, screen.MoveRight);
                Assert.False(context.MusicManager.UseInGameMusic);
                // Switching the source to the user's music turns off the in-game music and starts
                // Calm at a1.
                Assert.Equal("a1", MediaPlayer.Queue.ActiveSong.Name);

                Press(screen, screen.MoveUp);
                Press(screen, screen.MoveRight);
                // With user music on, the playlist row now moves to Loud, and the displayer picks
                // up the new song through ActiveSongChanged.
                Assert.Equal("b1", MediaPlayer.Queue.ActiveSong.Name);
                Assert.Equal("Now playing: b1", songDisplayer.Text);
                Press(screen, screen.MoveLeft);
                // MoveLeft moves the playlist back to Calm.
                Assert.Equal("a1", MediaPlayer.Queue.ActiveSong.Name);

                context.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);
                songDisplayer.Draw(Frame(3));
                // The text is still shown after a draw that reports 3 s.
                Assert.Equal("Now playing: a1", songDisplayer.Text);
                songDisplayer.Draw(Frame(2));
                context.SpriteBatch.End();
                // The text is cleared by a further draw that reports 2 s.
                Assert.Null(songDisplayer.Text);

                screen.Cancel(null, null);
                // Cancel starts the transition back to the main menu.
                Assert.Equal(GameState.MainMenu, context.Transition.TransitionInProgress);
            }
            finally
            {
                MediaPlayer.ActiveSongChanged -= songDisplayer.ActiveSongChanged;
                MediaPlayer.Stop();
                Environment.SetEnvironmentVariable("HOME", home);
                Directory.Delete(dir, true);
            }
        }
    }
}
