using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The main menu: Play, Instructions, Leaderboards, Options, Music, Credits and Exit.
	/// </summary>
	public class MainMenu : MenuBase<int>
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MainMenu"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public MainMenu(GameContext context)
			: base(context)
		{
			gameState = GameState.MainMenu;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the background and the menu items.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\MAINMENU_BG" }, new Vector2[] { position }, scale.X);
			LoadMenuItems();
		}

		private void LoadMenuItems()
		{
			// Each name builds both asset names, e.g. Images\MM_Play_Static. The order must match
			// the actions below.
			string[] names = { "Play", "Instructions", "Leaderboards", "Options", "Music", "Credits", "Exit" };
			string[] menutexturenames = new string[names.Length];
			string[] menutexturenamesHighlighted = new string[names.Length];
			Vector2[] menuTexturePositions = new Vector2[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				menutexturenames[i] = string.Format(@"Images\MM_{0}_Static", names[i]);
				menutexturenamesHighlighted[i] = string.Format(@"Images\MM_{0}_HiLite", names[i]);
				// Items are 65 px apart from y 200, so the seventh, Exit, sits at y 590.
				menuTexturePositions[i] = new Vector2(position.X, 200 + i * 65);
			}

			// Same order as names, so each item's texture goes with its action.
			MenuItemSelected<int>[] menuitemselectedactions = { MainMenuActionPlay, MainMenuActionInstructions,
				MainMenuActionLeaderboards, MainMenuActionOptions, MainMenuActionMusic, MainMenuActionCredits, MainMenuActionExit };

			LoadMenuItems(menutexturenames, menutexturenamesHighlighted, menuTexturePositions, menuitemselectedactions);
		}

		/// <summary>
		/// Opens the stage select.
		/// </summary>
		public void MainMenuActionPlay(int data)
		{
			gameContext.Transition.FadeTransition(GameState.StageSelect);
		}

		/// <summary>
		/// Opens the instructions.
		/// </summary>
		public void MainMenuActionInstructions(int data)
		{
			gameContext.Transition.FadeTransition(GameState.Instructions);
		}

		/// <summary>
		/// Opens the leaderboards.
		/// </summary>
		public void MainMenuActionLeaderboards(int data)
		{
			gameContext.Transition.FadeTransition(GameState.Leaderboards);
		}

		/// <summary>
		/// Opens the sound options.
		/// </summary>
		public void MainMenuActionOptions(int data)
		{
			gameContext.Transition.FadeTransition(GameState.Options);
		}

		/// <summary>
		/// Opens the music options.
		/// </summary>
		public void MainMenuActionMusic(int data)
		{
			gameContext.Transition.FadeTransition(GameState.MusicOptions);
		}

		/// <summary>
		/// Opens the credits.
		/// </summary>
		public void MainMenuActionCredits(int data)
		{
			gameContext.Transition.FadeTransition(GameState.Credits);
		}

		/// <summary>
		/// Goes to the sales pitch, which in the full game exits.
		/// </summary>
		public void MainMenuActionExit(int data)
		{
			// Exit does not end the game here. It fades to the Quit state like any other screen
			// change.
			gameContext.Transition.FadeTransition(GameState.Quit);
		}

		#endregion
	}
}
