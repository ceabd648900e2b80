using Microsoft.Xna.Framework;
using Core.Engine;

namespace Codex
{
	/// <summary>
	/// A wheel of the level numbers that turns to the current level.
	/// </summary>
	public class LevelWheel : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="LevelWheel"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public LevelWheel(GameContext context)
			: base(new Vector2(110, 430) * context.GlobalScale, context)
		{
		}

		#endregion

		#region Properties

		private const int Levels = 30;

		private float targetRotation;

		#endregion

		#region Methods

		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\Level_Wheel" }, new Vector2[] { position }, scale.X);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// The wheel eases a share 4 * elapsed seconds of the remaining angle each update,
			// about 6.7% at 60 fps. The clamp keeps a long frame from overshooting.
			texturedObjectList[0].Rotation = MathHelper.Lerp(texturedObjectList[0].Rotation, targetRotation,
				MathHelper.Clamp((float)gameTime.ElapsedGameTime.TotalSeconds * 4f, 0f, 1f));
		}

		/// <summary>
		/// Turns the wheel to the level's number.
		/// </summary>
		public void SetLevel(object sender, LevelEventArgs args)
		{
			// 30 numbers share one turn, 2π / 30 (12°) each. Level 1 sits at 0 and level 2 at
			// -12°.
			targetRotation = -(args.LevelInfo.Level - 1) * MathHelper.TwoPi / Levels;
		}

		#endregion
	}
}
