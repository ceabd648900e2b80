using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The puzzle's number, the moves made against the limit, and the best moves.
	/// </summary>
	public class PuzzleStat : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="PuzzleStat"/> class.
		/// </summary>
		/// <param name="position">The position of the text.</param>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public PuzzleStat(Vector2 position, GameContext context, PlayerContext player)
			: base(position, context)
		{
			playerContext = player;
		}

		#endregion

		#region Properties

		private PlayerContext playerContext;

		#endregion

		#region Methods

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// With no current level there is nothing to report, so only the base textures are
			// drawn.
			if (playerContext.CurrentLevel == null)
			{
				return;
			}
			// The "AvQest18" key must already be loaded in the font table.
			SpriteFont font = gameContext.Fonts["AvQest18"];
			// Three lines are drawn 30 pixels apart, starting at this object's position.
			gameContext.SpriteBatch.DrawString(font, string.Format("Puzzle {0}", playerContext.CurrentLevel.Level), position, Color.Black);
			// For example, 4 moves on a level limited to 20 reads "Moves 4 / 20".
			gameContext.SpriteBatch.DrawString(font, string.Format("Moves {0} / {1}", playerContext.MoveCounter, playerContext.CurrentLevel.MaximumMoves),
				position + new Vector2(0, 30), Color.Black);
			gameContext.SpriteBatch.DrawString(font, string.Format("Best {0}", playerContext.CurrentLevel.BestMoves), position + new Vector2(0, 60), Color.Black);
		}

		#endregion
	}
}
