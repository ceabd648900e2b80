using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The high scores, ten a page: all scores or the player's own.
	/// Up and Down page, Select switches between all and own scores, Cancel goes back to the main menu.
	/// </summary>
	public class Leaderboards : BaseGameObject
	{
		#region Fields

		private const int ScoresPerPage = 10;

		private Highscore[] scores;

		private int count;

		private int page;

		private bool showOwnScores;

		private List<string> lines;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Leaderboards"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public Leaderboards(GameContext context, PlayerContext player)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
			// The buffer holds the most scores GetHighScores can return; count says how many
			// entries it filled.
			scores = new Highscore[LeaderboardContext<Highscore>.MaxAggregateCount];
			lines = new List<string>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The lines of the page shown: a score a line, or "no scores yet".
		/// </summary>
		internal IList<string> Lines
		{
			get { return lines; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the background and registers the handlers.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\LEADERBOARDS_BG" }, new Vector2[] { position }, scale.X);

			gameContext.InputManager[GameState.Leaderboards].OnMoveUp += PageUp;
			gameContext.InputManager[GameState.Leaderboards].OnMoveDown += PageDown;
			gameContext.InputManager[GameState.Leaderboards].OnSelect += Select;
			gameContext.InputManager[GameState.Leaderboards].OnCancel += Cancel;
		}

		/// <summary>
		/// Shows the page before.
		/// </summary>
		public void PageUp(object sender, InputEventArgs eventArgs)
		{
			if (page > 0)
			{
				page--;
			}
		}

		/// <summary>
		/// Shows the next page.
		/// </summary>
		public void PageDown(object sender, InputEventArgs eventArgs)
		{
			// Pages forward only when the next page starts below count. With 25 scores, pages 0 to
			// 2 exist, and page 2 stops here because 3 * 10 < 25 is false.
			if ((page + 1) * ScoresPerPage < count)
			{
				page++;
			}
		}

		/// <summary>
		/// Switches between all scores and the player's own.
		/// </summary>
		public void Select(object sender, InputEventArgs eventArgs)
		{
			showOwnScores = !showOwnScores;
			// The own list may be shorter than the page shown, so every switch starts again at
			// page 0.
			page = 0;
		}

		/// <summary>
		/// Goes back to the main menu.
		/// </summary>
		public void Cancel(object sender, InputEventArgs eventArgs)
		{
			gameContext.Transition.FadeTransition(GameState.MainMenu);
		}

		/// <summary>
		/// Reads the scores and makes the lines of the page shown.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Scores are read again on every update, so a new score shows without reopening the
			// screen.
			count = showOwnScores
				? gameContext.HighScoreComponent.GetHighScores(scores, gameContext.CurrentPlayerIndex)
				: gameContext.HighScoreComponent.GetHighScores(scores);

			lines.Clear();
			// With no scores the loop below adds nothing, so this placeholder is the only line.
			if (count == 0)
			{
				lines.Add("no scores yet");
			}
			// Page 1 shows entries 10 to 19, numbered 11 to 20. The last page stops at count.
			for (int i = page * ScoresPerPage; i < count && i < (page + 1) * ScoresPerPage; i++)
			{
				// Rank is right-aligned in 3 columns, gamer left-aligned in 16, and score
				// right-aligned in 10.
				lines.Add(string.Format("{0,3}. {1,-16} {2,10}  {3}", i + 1, scores[i].Gamer, scores[i].Score, scores[i].Message));
			}
		}

		/// <summary>
		/// Draws the title and the lines of the page shown.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			string title = showOwnScores ? "My Scores" : "All Scores";
			// Half the measured size is subtracted so the title is centred on (640, 100).
			gameContext.SpriteBatch.DrawString(gameContext.Fonts["AvQest30"], title,
				new Vector2(640, 100) - gameContext.Fonts["AvQest30"].MeasureString(title) / 2, Color.White);

			Vector2 linePosition = new Vector2(200, 180);
			foreach (string line in lines)
			{
				gameContext.SpriteBatch.DrawString(gameContext.Fonts["CourierNew14"], line, linePosition, Color.White);
				// Lines are 40 px apart, so ten lines starting at y 180 end at y 540.
				linePosition.Y += 40;
			}
		}

		#endregion
	}
}
