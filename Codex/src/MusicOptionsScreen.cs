using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// Chooses the music: the source (in-game music or the user's music), the library and the playlist.
	/// Up and Down choose a row, Left and Right change it, Cancel goes back to the screen before.
	/// </summary>
	public class MusicOptionsScreen : BaseGameObject
	{
		#region Fields

		/// <summary>
		/// The values 0, 1 and 2 are the drawn row indices. Draw compares (int)currentRow with i,
		/// so member order must match the rows array.
		/// </summary>
		private enum Row
		{
			Source, Library, Playlist
		}

		private Row currentRow;

		private SoundEffect soundPullChain;

		private SoundEffect negativeBeep;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MusicOptionsScreen"/> class.
		/// </summary>
		/// <param name="position">The position of the middle row.</param>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public MusicOptionsScreen(Vector2 position, GameContext context, PlayerContext player)
			: base(position, context)
		{
			currentRow = Row.Source;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the overlay and the sounds and registers the handlers.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\MusicOptions_OVERLAY" }, new Vector2[] { position }, scale.X);

			soundPullChain = gameContext.Game.Content.Load<SoundEffect>(@"Audio\MenuMoveSound");
			negativeBeep = gameContext.Game.Content.Load<SoundEffect>(@"Audio\negativebeep");

			// Repeats on this screen are paced by each handler's own IsInputCoolDown(300f) check.
			gameContext.InputManager[GameState.MusicOptions].BackOffDelay = 0;
			gameContext.InputManager[GameState.MusicOptions].OnMoveUp += MoveUp;
			gameContext.InputManager[GameState.MusicOptions].OnMoveDown += MoveDown;
			gameContext.InputManager[GameState.MusicOptions].OnMoveLeft += MoveLeft;
			gameContext.InputManager[GameState.MusicOptions].OnMoveRight += MoveRight;
			gameContext.InputManager[GameState.MusicOptions].OnCancel += Cancel;
		}

		/// <summary>
		/// Chooses the row above.
		/// </summary>
		public void MoveUp(object sender, InputEventArgs eventArgs)
		{
			if (IsInputCoolDown(300f))
			{
				// Rows wrap: up from Source goes to Playlist, and down from Playlist (below) goes
				// to Source.
				currentRow = currentRow == Row.Source ? Row.Playlist : currentRow - 1;
				soundPullChain.Play();
			}
		}

		/// <summary>
		/// Chooses the row below.
		/// </summary>
		public void MoveDown(object sender, InputEventArgs eventArgs)
		{
			if (IsInputCoolDown(300f))
			{
				currentRow = currentRow == Row.Playlist ? Row.Source : currentRow + 1;
				soundPullChain.Play();
			}
		}

		/// <summary>
		/// Changes the chosen row back.
		/// </summary>
		public void MoveLeft(object sender, InputEventArgs eventArgs)
		{
			if (IsInputCoolDown(300f))
			{
				ChangeRow(false);
			}
		}

		/// <summary>
		/// Changes the chosen row on.
		/// </summary>
		public void MoveRight(object sender, InputEventArgs eventArgs)
		{
			if (IsInputCoolDown(300f))
			{
				ChangeRow(true);
			}
		}

		/// <summary>
		/// Goes back to the screen before.
		/// </summary>
		public void Cancel(object sender, InputEventArgs eventArgs)
		{
			// Returns to whichever state came before, not always the main menu.
			gameContext.Transition.FadeTransition(gameContext.PreviousState);
		}

		private void ChangeRow(bool next)
		{
			MusicManager music = gameContext.MusicManager;
			if (currentRow == Row.Source)
			{
				// The source toggles the same way for Left and Right.
				music.ToggleMusicSource();
			}
			else if (music.UseInGameMusic || music.CurrentLibrary == null)
			{
				negativeBeep.Play();
				return;
			}
			else if (currentRow == Row.Library)
			{
				if (next)
				{
					music.SelectNextLibrary();
				}
				else
				{
					music.SelectPreviousLibrary();
				}
			}
			else if (next)
			{
				music.SelectNextPlaylist();
			}
			else
			{
				music.SelectPreviousPlaylist();
			}
			// Played only when something actually changed.
			soundPullChain.Play();
		}

		/// <summary>
		/// Draws the overlay and the rows, the chosen one in yellow.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			MusicManager music = gameContext.MusicManager;
			string library = "none";
			string playlist = "none";
			if (music.CurrentLibrary != null)
			{
				library = music.CurrentLibrary.MediaSource.Name;
				// The index is checked against the library's playlist count; when it falls
				// outside, "none" is shown.
				if (music.CurrentPlayList < music.CurrentLibrary.Playlists.Count)
				{
					playlist = music.CurrentLibrary.Playlists[music.CurrentPlayList].Name;
				}
			}

			string[] rows = { "Music: " + (music.UseInGameMusic ? "In-game music" : "My music"),
				"Library: " + library,
				"Playlist: " + playlist };
			SpriteFont font = gameContext.Fonts["AvQest30"];
			for (int i = 0; i < rows.Length; i++)
			{
				// Rows are centred on position, with offsets -60, 0 and 60 for i = 0, 1 and 2, so
				// the middle row sits at position.
				Vector2 textPosition = position + new Vector2(0, (i - 1) * 60) - font.MeasureString(rows[i]) / 2f;
				gameContext.SpriteBatch.DrawString(font, rows[i], textPosition, (int)currentRow == i ? Color.Yellow : Color.White);
			}
		}

		#endregion
	}
}
