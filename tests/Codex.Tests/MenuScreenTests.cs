using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Codex.Tests
{
    public class MenuScreenTests
    {
        private readonly GameContext context;
        private readonly PlayerContext player;

        public MenuScreenTests()
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            context = new GameContext(game);
            context.Transition = new Transition(context);
            context.MusicManager = new MusicManager(context);
            context.MusicManager.Songs.Add(game.Content.Load<Song>(@"Audio\x"));
            context.HighScoreComponent = new HighscoreComponent(game, null, "Codex", context);
            player = new PlayerContext();
            GameState[] states = { GameState.Splash, GameState.MainMenu, GameState.StageSelect, GameState.Instructions,
                GameState.Leaderboards, GameState.LevelComplete, GameState.Credits };
            foreach (GameState state in states)
            {
                context.InputManager[state] = new InputManager(context, player);
            }
            foreach (string font in new[] { "AvQest14", "AvQest18", "AvQest30", "CourierNew14" })
            {
                context.Fonts[font] = game.Content.Load<SpriteFont>(font);
            }
        }

        [Fact]
        public void SplashStartPlaysTheMusicAndFadesToTheMainMenu()
        {
            MediaPlayer.Stop();
            try
            {
                SplashStart splash = new SplashStart(context);
                splash.LoadContent();
                Assert.Equal(0f, context.InputManager[GameState.Splash].BackOffDelay);

                // The controller's Start fires twice in one frame.
                splash.Start(null, null);
                splash.Start(null, null);

                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.Equal(GameState.MainMenu, context.Transition.TransitionInProgress);
            }
            finally
            {
                MediaPlayer.Stop();
            }
        }

        [Fact]
        public void EachMainMenuItemReachesItsState()
        {
            MainMenu menu = new MainMenu(context);
            menu.LoadContent();
            var items = new (string, GameState)[] { ("Play", GameState.StageSelect), ("Instructions", GameState.Instructions),
                ("Leaderboards", GameState.Leaderboards), ("Options", GameState.Options), ("Music", GameState.MusicOptions),
                ("Credits", GameState.Credits), ("Exit", GameState.SalesPitch) };
            foreach (var (name, state) in items)
            {
                context.Transition = new Transition(context);
                MenuItem<int> item = menu.GetMenuItemByName(string.Format(@"Images\MM_{0}_Static", name));
                item.SelectAction(item.Data);
                Assert.Equal(state, context.Transition.TransitionInProgress);
            }
        }

        [Fact]
        public void StageSelectStartsTheChosenPuzzleAndKeepsTheTrialInStageOne()
        {
            StageSelect stageSelect = new StageSelect(context, player);
            stageSelect.LoadContent();
            player.CurrentPuzzle = 0;

            stageSelect.MoveRight(null, null);
            stageSelect.Select(null, null);
            Assert.Equal(1, player.CurrentPuzzle);
            Assert.Equal(GameState.NewGame, context.Transition.TransitionInProgress);

            Guide.SimulateTrialMode = false;
            try
            {
                stageSelect.MoveRight(null, null);
                stageSelect.Select(null, null);
                Assert.Equal(6, player.CurrentPuzzle);

                // The puzzle wheel turns round from 1 to 5, the stage wheel from 1 to 6.
                stageSelect.MoveDown(null, null);
                stageSelect.MoveLeft(null, null);
                stageSelect.MoveLeft(null, null);
                stageSelect.Select(null, null);
                Assert.Equal(30, player.CurrentPuzzle);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void LeaderboardsPagesAndSwitchesToThePlayersOwnScores()
        {
            for (int i = 1; i <= 12; i++)
            {
                Highscore score = new Highscore();
                score.Gamer = "Ann";
                score.Score = i * 100;
                score.Message = "Stage: 1";
                context.HighScoreComponent.SetNewScore(context.CurrentPlayerIndex, score);
            }
            Leaderboards leaderboards = new Leaderboards(context, player);
            leaderboards.LoadContent();
            GameTime gameTime = new GameTime();

            leaderboards.Update(gameTime);
            Assert.Equal(new[] { "no scores yet" }, leaderboards.Lines);

            leaderboards.Select(null, null);
            leaderboards.Update(gameTime);
            Assert.Equal(10, leaderboards.Lines.Count);
            Assert.StartsWith("  1. Ann", leaderboards.Lines[0]);
            Assert.Contains("100  Stage: 1", leaderboards.Lines[0]);

            leaderboards.PageDown(null, null);
            leaderboards.PageDown(null, null);
            leaderboards.Update(gameTime);
            Assert.Equal(2, leaderboards.Lines.Count);
            Assert.StartsWith(" 12. Ann", leaderboards.Lines[1]);

            leaderboards.PageUp(null, null);
            leaderboards.Update(gameTime);
            Assert.StartsWith("  1.", leaderboards.Lines[0]);

            leaderboards.Cancel(null, null);
            Assert.Equal(GameState.MainMenu, context.Transition.TransitionInProgress);
        }
    }
}
