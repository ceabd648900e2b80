using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The credits image and, after a finished game, the player's score; Cancel or Select goes back to the main menu.
	/// </summary>
	public class Credits : BaseGameObject
	{
		#region Fields

		private PlayerContext currentPlayer;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Credits"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public Credits(GameContext context, PlayerContext player)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
			// The score drawn below is read from this shared player context.
			currentPlayer = player;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the credits image and registers the handlers.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\CREDITS" }, new Vector2[] { position }, scale.X);

			// Both Cancel and Select on the credits screen return to the main menu.
			gameContext.InputManager[GameState.Credits].OnCancel += Back;
			gameContext.InputManager[GameState.Credits].OnSelect += Back;
		}

		/// <summary>
		/// Goes back to the main menu.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="Core.Engine.InputEventArgs"/> instance containing the event data.</param>
		public void Back(object sender, InputEventArgs eventArgs)
		{
			gameContext.Transition.FadeTransition(GameState.MainMenu);
		}

		/// <summary>
		/// Draws the credits and, after a finished game, the player's score.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// The score is shown only when it is positive. NewGame resets it to 0, so a zero score
			// shows nothing.
			if (currentPlayer.CurrentPlayerHighscore.Score > 0)
			{
				string scoreText = string.Format("Your Score: {0}", currentPlayer.CurrentPlayerHighscore.Score);
				// The score line is centred on (640,660) using half its measured size.
				Vector2 scorePosition = new Vector2(640, 660) - gameContext.Fonts["AvQest30"].MeasureString(scoreText) / 2;
				gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], scoreText, scorePosition, Color.White);
			}
		}

		#endregion
	}
}
