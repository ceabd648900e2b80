/*
 * Drives the stage select and leaderboards screens through their input handlers, then checks the
 * game state they leave behind. The constructor builds the shared context first: the transition,
 * the high score component and input managers for both screens' states, all before any screen is
 * made. Handlers are called with a null sender and null arguments. The leaderboards screen
 * refreshes its Lines only in Update, so each check on Lines follows an Update call.
 */
using System;
using Core.Engine;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Codex.Tests
{
    public class MenuScreenTests
    {
        private readonly GameContext context;
        private readonly PlayerContext player;

        /// <summary>
        /// xUnit makes a new instance for each Fact, so every test starts from a fresh game context
        /// and player.
        /// </summary>
        public MenuScreenTests()
        {
            Game game = new Game();
            game.Content.RootDirectory = "Content";
            context = new GameContext(game);
            context.Transition = new Transition(context);
            context.HighScoreComponent = new HighscoreComponent(game, null, "Codex", context);
            player = new PlayerContext();
            context.InputManager[GameState.StageSelect] = new InputManager(context, player);
            context.InputManager[GameState.Leaderboards] = new InputManager(context, player);
        }

        [Fact]
        public void StageSelectStartsTheChosenPuzzleAndKeepsTheTrialInStageOne()
        {
            StageSelect stageSelect = new StageSelect(context, player);
            stageSelect.LoadContent();
            player.CurrentPuzzle = 0;

            // Before trial mode is switched off, MoveRight is expected to leave the stage at 1, so
            // Select picks puzzle 1 and starts a transition to a new game.
            stageSelect.MoveRight(null, null);
            stageSelect.Select(null, null);
            Assert.Equal(1, player.CurrentPuzzle);
            Assert.Equal(GameState.NewGame, context.Transition.TransitionInProgress);

            Guide.SimulateTrialMode = false;
            try
            {
                stageSelect.MoveRight(null, null);
                stageSelect.Select(null, null);
                // The expected numbers fit (stage - 1) * 5 + puzzle, so once MoveRight can turn
                // the stage to 2, puzzle 1 of it is number 6.
                Assert.Equal(6, player.CurrentPuzzle);

                // The puzzle wheel turns round from 1 to 5, the stage wheel from 1 to 6.
                stageSelect.MoveDown(null, null);
                stageSelect.MoveLeft(null, null);
                stageSelect.MoveLeft(null, null);
                stageSelect.Select(null, null);
                // MoveDown turns puzzle 1 round to 5, and the two MoveLeft calls turn stage 2 to 1
                // and round to 6, so (6 - 1) * 5 + 5 = 30.
                Assert.Equal(30, player.CurrentPuzzle);
            }
            finally
            {
                // Restored in finally so that a failed assertion cannot leave the static trial
                // flag off for other tests.
                Guide.SimulateTrialMode = true;
            }
        }

        [Fact]
        public void LeaderboardsPagesAndSwitchesToThePlayersOwnScores()
        {
            // Twelve scores of 100 to 1200 are stored for the current player, two more than the
            // ten lines a page is expected to hold.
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
            GameTime gameTime = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero);

            leaderboards.Update(gameTime);
            // Before Select, the screen shows only its placeholder line, although scores exist.
            Assert.Equal(new[] { "no scores yet" }, leaderboards.Lines);

            leaderboards.Select(null, null);
            leaderboards.Update(gameTime);
            // After Select, the player's scores show: the first page holds ten lines, and rank 1,
            // padded to three characters, carries the 100 score.
            Assert.Equal(10, leaderboards.Lines.Count);
            Assert.StartsWith("  1. Ann", leaderboards.Lines[0]);
            Assert.Contains("100  Stage: 1", leaderboards.Lines[0]);

            leaderboards.PageDown(null, null);
            leaderboards.PageDown(null, null);
            leaderboards.Update(gameTime);
            // Two PageDown calls are expected to stop on the second page, which holds only ranks
            // 11 and 12.
            Assert.Equal(2, leaderboards.Lines.Count);
            Assert.StartsWith(" 12. Ann", leaderboards.Lines[1]);

            leaderboards.PageUp(null, null);
            leaderboards.Update(gameTime);
            Assert.StartsWith("  1.", leaderboards.Lines[0]);

            leaderboards.Cancel(null, null);
            // Cancel only starts the transition back to the main menu.
            Assert.Equal(GameState.MainMenu, context.Transition.TransitionInProgress);
        }
    }
}
