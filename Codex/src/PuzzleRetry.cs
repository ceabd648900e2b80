using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// Shown over the puzzle when the moves have run out (the level has already restarted):
	/// Retry goes back to the puzzle, Main Menu to the main menu.
	/// </summary>
	public class PuzzleRetry : MenuBase<int>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PuzzleRetry"/> class.
		/// </summary>
		/// <param name="position">The position of the menu.</param>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public PuzzleRetry(Vector2 position, GameContext context, PlayerContext player)
			: base(context)
		{
			this.position = position;
			// Draw checks for this same state, so the menu is visible only while the context is in
			// Retry.
			gameState = GameState.Retry;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the overlay and the menu items.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\Retry_Menu_OVERLAY" }, new Vector2[] { position }, scale.X);

			string[] menutexturenames = { @"Images\RM_Retry_Static", @"Images\RM_MainMenu_Static" };
			string[] menutexturenamesHighlighted = { @"Images\RM_Retry_HiLite", @"Images\RM_MainMenu_HiLite" };
			// The three arrays pair up by index: entry 0 is Retry and entry 1 is Main Menu.
			MenuItemSelected<int>[] menuitemselectedactions = { RetryActionRetry, RetryActionMainMenu };

			LoadMenuItems(menutexturenames, menutexturenamesHighlighted, menuitemselectedactions);
		}

		/// <summary>
		/// Goes back to the puzzle.
		/// </summary>
		public void RetryActionRetry(int data)
		{
			// Sets the state directly, with no fade, unlike the Main Menu action below.
			gameContext.State = GameState.Play;
		}

		/// <summary>
		/// Goes to the main menu.
		/// </summary>
		public void RetryActionMainMenu(int data)
		{
			gameContext.Transition.FadeTransition(GameState.MainMenu);
		}

		/// <summary>
		/// Draws the menu while the puzzle has failed.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Nothing is drawn in any other state, so the overlay disappears as soon as either
			// action changes the state.
			if (gameContext.State == GameState.Retry)
			{
				base.Draw(gameTime);
			}
		}

		#endregion
	}
}
