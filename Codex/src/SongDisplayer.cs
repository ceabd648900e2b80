using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Core.Engine;

namespace Codex
{
	/// <summary>
	/// Shows the name of the song that has started for a few seconds, then fades it out.
	/// </summary>
	public class SongDisplayer : BaseGameObject
	{
		#region Fields

		private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(4);

		private const float FadeSeconds = 1f;

		private SpriteFont font;

		private TimeSpan timeLeft;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="SongDisplayer"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="position">The centre of the text.</param>
		public SongDisplayer(GameContext context, Vector2 position)
			: base(position, context)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// The text being shown; null once it has faded out.
		/// </summary>
		public string Text
		{
			get;
			private set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Shows the name of MediaPlayer's active song.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event arguments.</param>
		public void ActiveSongChanged(object sender, EventArgs e)
		{
			// Assigning the name restarts the four-second timer, even if an earlier title is still
			// showing.
			Text = "Now playing: " + MediaPlayer.Queue.ActiveSong.Name;
			timeLeft = ShowTime;
		}

		/// <summary>
		/// Takes the font.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			font = gameContext.Fonts["AvQest18"];
		}

		/// <summary>
		/// Draws the text, fading it out over its last second.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if (Text == null)
			{
				return;
			}

			// The countdown runs in Draw, so time passes for the text only while it is being
			// drawn.
			timeLeft -= gameTime.ElapsedRealTime;
			if (timeLeft <= TimeSpan.Zero)
			{
				// Clearing Text stops drawing until the next song change.
				Text = null;
				return;
			}

			// Alpha stays at 255 until one second is left, then falls linearly. With 0.5 s left it
			// is 127, since the cast truncates 127.5.
			byte alpha = (byte)(255 * MathHelper.Clamp((float)timeLeft.TotalSeconds / FadeSeconds, 0f, 1f));
			gameContext.SpriteBatch.DrawString(font, Text, position - font.MeasureString(Text) / 2f, new Color(255, 255, 255, alpha));
		}

		#endregion
	}
}
