using System;
using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// Turning gears beside the board; they spin fast while a level leaves.
	/// </summary>
	public class Gears : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Gears"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public Gears(GameContext context)
			: base(GlobalDefaults.MaximumCenter * context.GlobalScale, context)
		{
			// Starts at the resting speed; FreeSpin raises it and Update brings it back down.
			speed = Speed;
		}

		#endregion

		#region Properties

		private const float Speed = 0.5f;

		private const float FreeSpinSpeed = 8f;

		private float speed;

		#endregion

		#region Methods

		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\Gear_Large", @"Images\Gear_Small" },
				new Vector2[] { new Vector2(1190, 380), new Vector2(1130, 460) }, scale.X);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// Rates are per second, scaled by the frame's elapsed time.
			float seconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
			for (int i = 0; i < texturedObjectList.Count; i++)
			{
				// Even-indexed gears turn one way and odd-indexed gears the other.
				texturedObjectList[i].Rotation += (i % 2 == 0 ? speed : -speed) * seconds;
			}
			// After FreeSpin the speed falls by 8 a second and is held at 0.5, so a free spin
			// lasts about (8 - 0.5) / 8 ≈ 0.94 s.
			speed = Math.Max(Speed, speed - FreeSpinSpeed * seconds);
		}

		/// <summary>
		/// Spins the gears fast while the level leaves; args.Finished stays as it is.
		/// </summary>
		public void FreeSpin(object sender, LevelEventArgs args)
		{
			speed = FreeSpinSpeed;
		}

		#endregion
	}
}
