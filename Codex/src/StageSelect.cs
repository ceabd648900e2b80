using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// Chooses the puzzle to start with two wheels: the stage (1 to 6) and the puzzle within it (1 to 5).
	/// In the trial only stage 1 can be chosen.
	/// </summary>
	public class StageSelect : BaseGameObject
	{
		#region Fields

		private const int StageCount = 6;

		private const int PuzzlesPerStage = 5;

		private PlayerContext currentPlayer;

		private SoundEffect negativeBeep;

		private int stage;

		private int puzzle;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StageSelect"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public StageSelect(GameContext context, PlayerContext player)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
			currentPlayer = player;
			stage = 1;
			puzzle = 1;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the background and the wheels and registers the handlers.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			string[] texturenames = { @"Images\MAINMENU_BG_NO_LOGO", @"Images\STAGE_WHEEL", @"Images\PUZZLE_WHEEL" };
			// The order here fixes the item indices used further on: 0 is the background, 1 the
			// stage wheel and 2 the puzzle wheel. Reordering puts the rotations on the wrong
			// sprite.
			Vector2[] positions = { position, new Vector2(440, 360), new Vector2(840, 360) };
			LoadTextureItems(texturenames, positions, scale.X);

			negativeBeep = gameContext.Game.Content.Load<SoundEffect>(@"Audio\negativebeep");

			gameContext.InputManager[GameState.StageSelect].OnMoveLeft += MoveLeft;
			gameContext.InputManager[GameState.StageSelect].OnMoveRight += MoveRight;
			gameContext.InputManager[GameState.StageSelect].OnMoveUp += MoveUp;
			gameContext.InputManager[GameState.StageSelect].OnMoveDown += MoveDown;
			gameContext.InputManager[GameState.StageSelect].OnSelect += Select;
			gameContext.InputManager[GameState.StageSelect].OnCancel += Cancel;
		}

		/// <summary>
		/// Turns the stage wheel back one stage.
		/// </summary>
		public void MoveLeft(object sender, InputEventArgs eventArgs)
		{
			// Wraps from stage 1 round to the last stage.
			TurnStage(stage == 1 ? StageCount : stage - 1);
		}

		/// <summary>
		/// Turns the stage wheel on one stage.
		/// </summary>
		public void MoveRight(object sender, InputEventArgs eventArgs)
		{
			TurnStage(stage == StageCount ? 1 : stage + 1);
		}

		/// <summary>
		/// Turns the puzzle wheel on one puzzle.
		/// </summary>
		public void MoveUp(object sender, InputEventArgs eventArgs)
		{
			puzzle = puzzle == PuzzlesPerStage ? 1 : puzzle + 1;
			// Each puzzle is a fifth of a turn on from puzzle 1. Puzzle 3 is 2 * 2π / 5, or 144
			// degrees.
			texturedObjectList[2].Rotation = (puzzle - 1) * MathHelper.TwoPi / PuzzlesPerStage;
		}

		/// <summary>
		/// Turns the puzzle wheel back one puzzle.
		/// </summary>
		public void MoveDown(object sender, InputEventArgs eventArgs)
		{
			puzzle = puzzle == 1 ? PuzzlesPerStage : puzzle - 1;
			texturedObjectList[2].Rotation = (puzzle - 1) * MathHelper.TwoPi / PuzzlesPerStage;
		}

		/// <summary>
		/// Starts a new game at the chosen puzzle.
		/// </summary>
		public void Select(object sender, InputEventArgs eventArgs)
		{
			// Flat puzzle number from 1 to 30. Stage 2, puzzle 3 gives 1 * 5 + 3 = 8.
			currentPlayer.CurrentPuzzle = (stage - 1) * PuzzlesPerStage + puzzle;
			gameContext.Transition.FadeTransition(GameState.NewGame);
		}

		/// <summary>
		/// Goes back to the main menu.
		/// </summary>
		public void Cancel(object sender, InputEventArgs eventArgs)
		{
			gameContext.Transition.FadeTransition(GameState.MainMenu);
		}

		private void TurnStage(int newStage)
		{
			// In the trial the stage keeps its starting value of 1 and the wheel only beeps. The
			// puzzle wheel still turns, so puzzles 1 to 5 stay open.
			if (Guide.IsTrialMode)
			{
				negativeBeep.Play();
				return;
			}
			stage = newStage;
			// Each stage is a sixth of a turn on from stage 1. Stage 4 is 3 * 2π / 6, half a turn.
			texturedObjectList[1].Rotation = (stage - 1) * MathHelper.TwoPi / StageCount;
		}

		/// <summary>
		/// Draws the wheels and the chosen stage and puzzle.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			DrawCentered(gameContext.Fonts["AvQest30"], "Select a Puzzle", new Vector2(640, 100));
			DrawCentered(gameContext.Fonts["AvQest30"], string.Format("Stage {0}", stage), new Vector2(440, 560));
			DrawCentered(gameContext.Fonts["AvQest30"], string.Format("Puzzle {0}", puzzle), new Vector2(840, 560));
		}

		private void DrawCentered(SpriteFont font, string text, Vector2 center)
		{
			// Subtracting half the measured size puts the middle of the text on center.
			gameContext.SpriteBatch.DrawString(font, text, center - font.MeasureString(text) / 2, Color.White);
		}

		#endregion
	}
}
