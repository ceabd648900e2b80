using Microsoft.Xna.Framework;

namespace Codex
{
	/// <summary>
	/// One tile of the board, or the held tile: its state, its glow and where it is and goes.
	/// </summary>
	public class Tile
	{
		#region Enums

		/// <summary>
		/// What a tile is.
		/// </summary>
		public enum TileState
		{
			Plain,
			Invisible,
			Marked,
			Locked
		}

		#endregion

		#region Properties

		/// <summary>
		/// The tile's state.
		/// </summary>
		public TileState State { get; set; }

		/// <summary>
		/// Whether the glow of the held tile is drawn around it.
		/// </summary>
		public bool ActiveHalo { get; set; }

		/// <summary>
		/// Where the tile is drawn.
		/// </summary>
		public Vector2 Position { get; set; }

		/// <summary>
		/// Where the tile is going.
		/// </summary>
		public Vector2 Target { get; set; }

		/// <summary>
		/// Whether the tile has reached its target.
		/// </summary>
		public bool IsHome
		{
			get { return Position == Target; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Moves the tile toward its target by at most distance.
		/// </summary>
		public void Move(float distance)
		{
			Vector2 offset = Target - Position;
			float length = offset.Length();
			// Snapping to Target once it is within reach keeps the tile from overshooting and
			// makes IsHome's exact comparison come true. It also keeps a length of 0 out of the
			// division. For example, an offset of (30, 40) has length 50, so a distance of 20
			// moves the tile by (12, 16).
			Position = length <= distance ? Target : Position + offset * (distance / length);
		}

		#endregion
	}
}
