using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// Shown when a new stage begins: its number, the score of the stage before and the total.
	/// Select or Start goes back to the puzzle.
	/// </summary>
	public class StageCompleteScreen : BaseGameObject
	{
		#region Fields

		private PlayerContext currentPlayer;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="StageCompleteScreen"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public StageCompleteScreen(GameContext context, PlayerContext player)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
			currentPlayer = player;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the background and registers the handlers.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\STAGE_COMPLETE_BG" }, new Vector2[] { position }, scale.X);

			// Select and Start both continue; these handlers fire only in the StageComplete state.
			gameContext.InputManager[GameState.StageComplete].OnSelect += Continue;
			gameContext.InputManager[GameState.StageComplete].OnStart += Continue;
		}

		/// <summary>
		/// Goes back to the puzzle.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="Core.Engine.InputEventArgs"/> instance containing the event data.</param>
		public void Continue(object sender, InputEventArgs eventArgs)
		{
			// Fades back to Play rather than switching at once.
			gameContext.Transition.FadeTransition(GameState.Play);
		}

		/// <summary>
		/// Draws the new stage's number, the score of the stage before (from stage 2 on) and the total.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// CurrentLevel must be set whenever this screen draws, because there is no null check
			// here.
			int stage = currentPlayer.CurrentLevel.Stage;
			DrawCentered(gameContext.Fonts["AvQest30"], string.Format("Stage {0}", stage), new Vector2(640, 250));
			// Stage 1 has no earlier stage to report. From stage 2 on, StageScores[stage - 2] is
			// the stage just finished; stage 3, for example, shows StageScores[1] labelled "Stage
			// 2".
			if (stage > 1)
			{
				DrawCentered(gameContext.Fonts["AvQest18"], string.Format("Stage {0} Score: {1}", stage - 1,
					currentPlayer.CurrentPlayerHighscore.StageScores[stage - 2]), new Vector2(640, 360));
			}
			DrawCentered(gameContext.Fonts["AvQest18"], string.Format("Total Score: {0}",
				currentPlayer.CurrentPlayerHighscore.Score), new Vector2(640, 420));
		}

		private void DrawCentered(SpriteFont font, string text, Vector2 center)
		{
			// Subtracting half the measured size centres the text. For example, text 200 by 30
			// centred at (640, 250) starts at (540, 235).
			gameContext.SpriteBatch.DrawString(font, text, center - font.MeasureString(text) / 2, Color.White);
		}

		#endregion
	}
}
