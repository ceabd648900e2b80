using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The play screen's background.
	/// </summary>
	public class Background : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Background"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public Background(GameContext context)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
		}

		#endregion

		#region Methods

		public override void LoadContent()
		{
			base.LoadContent();
			// The background is one texture centred on the scaled screen centre set in the
			// constructor, drawn at the object's horizontal scale.
			LoadTextureItems(new string[] { @"Images\Background" }, new Vector2[] { position }, scale.X);
		}

		#endregion
	}
}
