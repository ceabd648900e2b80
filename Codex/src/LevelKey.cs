using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Codex.Types;
using Core.Engine;

namespace Codex
{
	/// <summary>
	/// The pattern to match: the level's FinishLayout as a small grid.
	/// </summary>
	public class LevelKey : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LevelKey"/> class.
		/// </summary>
		/// <param name="position">The center of the key.</param>
		/// <param name="context">The context.</param>
		public LevelKey(Vector2 position, GameContext context)
			: base(position, context)
		{
		}

		#endregion

		#region Properties

		private const float KeySize = 20f;

		private LevelInfo level;

		private Texture2D markedTexture;

		private Texture2D plainTexture;

		#endregion

		#region Methods

		public override void LoadContent()
		{
			base.LoadContent();
			markedTexture = gameContext.Game.Content.Load<Texture2D>(@"Images\Key_Marked");
			plainTexture = gameContext.Game.Content.Load<Texture2D>(@"Images\Key_Plain");
		}

		/// <summary>
		/// Shows the level's FinishLayout.
		/// </summary>
		public void InitializeLevel(object sender, LevelEventArgs args)
		{
			level = args.LevelInfo;
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			// Nothing is drawn until InitializeLevel has supplied a level.
			if (level == null)
			{
				return;
			}
			int columns = level.Grid.Column;
			int rows = level.Grid.Row;
			for (int i = 0; i < columns * rows; i++)
			{
				// Cell indices are row-major, i = row * columns + column, as in FinishLayout.
				Texture2D texture = level.FinishLayout.Contains(i) ? markedTexture : plainTexture;
				// Cells are centred on position. With 3 columns the x offsets are -20, 0 and 20.
				// With 4 columns they are -30, -10, 10 and 30.
				Vector2 at = position + new Vector2((i % columns - (columns - 1) / 2f) * KeySize, (i / columns - (rows - 1) / 2f) * KeySize);
				// The origin is the texture's centre, and the scale KeySize / width draws every
				// cell 20 px wide whatever the texture size.
				gameContext.SpriteBatch.Draw(texture, at, null, Color.White, 0f,
					new Vector2(texture.Width / 2, texture.Height / 2), KeySize / texture.Width, SpriteEffects.None, 0.5f);
			}
		}

		#endregion
	}
}
