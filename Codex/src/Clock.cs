using Microsoft.Xna.Framework;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// A clock whose hands show the time spent on the puzzle.
	/// </summary>
	public class Clock : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Clock"/> class.
		/// </summary>
		/// <param name="position">The center of the clock.</param>
		/// <param name="context">The context.</param>
		/// <param name="player">The player context.</param>
		public Clock(Vector2 position, GameContext context, PlayerContext player)
			: base(position, context)
		{
			playerContext = player;
		}

		#endregion

		#region Properties

		private PlayerContext playerContext;

		#endregion

		#region Methods

		public override void LoadContent()
		{
			base.LoadContent();
			// The order sets the texturedObjectList indices that Update rotates: 0 is the face, 1
			// the minute hand, 2 the second hand.
			LoadTextureItems(new string[] { @"Images\Clock_Face", @"Images\Clock_MinuteHand", @"Images\Clock_SecondHand" },
				new Vector2[] { position, position, position }, scale.X);
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			double seconds = playerContext.TotalPuzzleTime.TotalSeconds;
			// The minute hand turns once per hour. At 900 s, 900 % 3600 / 3600 = 0.25 of a turn,
			// or pi/2 radians.
			texturedObjectList[1].Rotation = (float)(seconds % 3600 / 3600 * MathHelper.TwoPi);
			// The second hand turns once per minute. At 75 s, 15 / 60 = 0.25 of a turn.
			texturedObjectList[2].Rotation = (float)(seconds % 60 / 60 * MathHelper.TwoPi);
		}

		#endregion
	}
}
