using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// Shown over the puzzle once the moves pass the best moves while trying for gold:
	/// Retry for gold restarts the level, Continue plays on without gold.
	/// </summary>
	public class GoldRetry : MenuBase<int>
	{
		#region Fields

		private PlayerContext currentPlayer;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="GoldRetry"/> class.
		/// </summary>
		/// <param name="position">The position of the menu.</param>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public GoldRetry(Vector2 position, GameContext context, PlayerContext player)
			: base(context)
		{
			this.position = position;
			currentPlayer = player;
			gameState = GameState.GoldRetry;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the overlay and the menu items.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\GoldRetry_Menu_OVERLAY" }, new Vector2[] { position }, scale.X);

			// The three arrays share one order: index 0 is Retry for gold and index 1 is Continue.
			string[] menutexturenames = { @"Images\GR_RetryGold_Static", @"Images\GR_Continue_Static" };
			string[] menutexturenamesHighlighted = { @"Images\GR_RetryGold_HiLite", @"Images\GR_Continue_HiLite" };
			MenuItemSelected<int>[] menuitemselectedactions = { GoldRetryActionRetry, GoldRetryActionContinue };

			LoadMenuItems(menutexturenames, menutexturenamesHighlighted, menuitemselectedactions);
		}

		/// <summary>
		/// Restarts the level, still trying for gold.
		/// </summary>
		public void GoldRetryActionRetry(int data)
		{
			// IsTryingForGold stays set, so the restarted level is still played for gold.
			currentPlayer.ResetLevelRequested = true;
			gameContext.State = GameState.Play;
		}

		/// <summary>
		/// Plays on without trying for gold.
		/// </summary>
		public void GoldRetryActionContinue(int data)
		{
			// Clearing the flag ends the gold attempt. No reset is requested, so play goes on in
			// the current level.
			currentPlayer.IsTryingForGold = false;
			gameContext.State = GameState.Play;
		}

		/// <summary>
		/// Draws the menu while the gold has been missed.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			// Both actions set the state to Play, and that hides the overlay from the next draw.
			if (gameContext.State == GameState.GoldRetry)
			{
				base.Draw(gameTime);
			}
		}

		#endregion
	}
}
