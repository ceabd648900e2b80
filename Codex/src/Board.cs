using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The frame around the board.
	/// </summary>
	public class Board : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Board"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public Board(GameContext context)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
		}

		#endregion

		#region Methods

		public override void LoadContent()
		{
			base.LoadContent();
			// The frame is one texture on the same scaled screen-centre anchor as the background,
			// so the two stay aligned.
			LoadTextureItems(new string[] { @"Images\Board_Frame" }, new Vector2[] { position }, scale.X);
		}

		#endregion
	}
}
