using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;

namespace Codex
{
	/// <summary>
	/// Two gears that turn as fast as the music is loud.
	/// </summary>
	public class VisualizationGears : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="VisualizationGears"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		public VisualizationGears(GameContext context)
			: base(Vector2.Zero, context)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// The gears' opacity.
		/// </summary>
		public byte Alpha
		{
			// Defaults to 0, so the gears are fully transparent until it is set. It is applied on
			// every update.
			get;
			set;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Loads the gears.
		/// </summary>
		public override void LoadContent()
		{
			base.LoadContent();
			LoadTextureItems(new string[] { @"Images\VIS_GEAR", @"Images\VIS_GEAR" },
				new Vector2[] { new Vector2(150, 600), new Vector2(1130, 600) }, scale.X);
		}

		/// <summary>
		/// Turns the gears, the left one way and the right the other, at a speed that follows
		/// the average of the music's frequencies.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			float average = 0f;
			foreach (float frequency in gameContext.MusicManager.VisualizationData.Frequencies)
			{
				average += frequency;
			}
			// The average is used as turns per second, timed in real time. An average of 0.5 turns
			// each gear half round each second.
			average /= gameContext.MusicManager.VisualizationData.Frequencies.Count;

			float turn = average * MathHelper.TwoPi * (float)gameTime.ElapsedRealTime.TotalSeconds;
			texturedObjectList[0].Rotation += turn;
			// The same amount with the opposite sign makes the gears turn against each other.
			texturedObjectList[1].Rotation -= turn;
			foreach (ObjectTextureInfo gear in texturedObjectList)
			{
				gear.Color = new Color(255, 255, 255, Alpha);
			}
		}

		#endregion
	}
}
