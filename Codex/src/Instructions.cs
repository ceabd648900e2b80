using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The instructions image; Cancel or Select goes back to the main menu.
	/// </summary>
	public class Instructions : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Instructions"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public Instructions(GameContext context)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the instructions image and registers the handlers.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\INSTRUCTIONS" }, new Vector2[] { position }, scale.X);

			// Cancel and Select both leave the screen. The handlers go on the input set of the
			// Instructions state.
			gameContext.InputManager[GameState.Instructions].OnCancel += Back;
			gameContext.InputManager[GameState.Instructions].OnSelect += Back;
		}

		/// <summary>
		/// Goes back to the main menu.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="Core.Engine.InputEventArgs"/> instance containing the event data.</param>
		public void Back(object sender, InputEventArgs eventArgs)
		{
			// The change goes through the fade rather than setting State directly.
			gameContext.Transition.FadeTransition(GameState.MainMenu);
		}

		#endregion
	}
}
