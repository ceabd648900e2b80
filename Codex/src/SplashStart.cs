using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The first screen: the splash image and "Press Start"; Start or Select starts the music and opens the main menu.
	/// </summary>
	public class SplashStart : BaseGameObject
	{
		#region Fields

		private const string PressStartText = "Press Start";

		private Vector2 pressStartPosition;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SplashStart"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public SplashStart(GameContext context)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the splash image and registers the handlers; the screen answers from the very first frame.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\SPLASH_SCREEN" }, new Vector2[] { position }, scale.X);

			gameContext.InputManager[GameState.SplashStart].BackOffDelay = 0;
			// Start and Select lead to the same handler.
			gameContext.InputManager[GameState.SplashStart].OnStart += Start;
			gameContext.InputManager[GameState.SplashStart].OnSelect += Start;

			// Centred on (640, 600) by subtracting half the measured text size.
			pressStartPosition = new Vector2(640, 600) - gameContext.Fonts["AvQest30"].MeasureString(PressStartText) / 2;
		}

		/// <summary>
		/// Starts the music and fades to the main menu.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="Core.Engine.InputEventArgs"/> instance containing the event data.</param>
		public void Start(object sender, InputEventArgs eventArgs)
		{
			// Music starts on the first press, before the fade, so it is already playing when the
			// main menu appears.
			gameContext.MusicManager.Play();
			gameContext.Transition.FadeTransition(GameState.MainMenu);
		}

		/// <summary>
		/// Draws the splash image and "Press Start".
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], PressStartText, pressStartPosition, Color.White);
		}

		#endregion
	}
}
