using System;
using System.Collections.Generic;
using Codex.Types;

namespace Codex
{
	/// <summary>
	/// Mirrors and turns levels; the level given stays as it was.
	/// </summary>
	public static class LevelRotator
	{
		#region Enums

		/// <summary>
		/// The axis a level is mirrored across.
		/// </summary>
		public enum MirrorAxis
		{
			/// <summary>
			/// Across the horizontal axis: the rows swap top for bottom.
			/// </summary>
			Horizontal,
			/// <summary>
			/// Across the vertical axis: the columns swap left for right.
			/// </summary>
			Vertical
		}

		#endregion

		#region Methods

		/// <summary>
		/// A copy of the level mirrored across axis.
		/// </summary>
		public static LevelInfo Mirror(MirrorAxis axis, LevelInfo level)
		{
			int columns = level.Grid.Column;
			int rows = level.Grid.Row;
			return Map(level, new Grid(columns, rows), delegate(int column, int row)
			{
				// Index = row * columns + column. On a 3 by 3 grid, index 1 (row 0, column 1)
				// mirrors horizontally to 2 * 3 + 1 = 7.
				return axis == MirrorAxis.Horizontal
					? (rows - 1 - row) * columns + column
					: row * columns + columns - 1 - column;
			});
		}

		/// <summary>
		/// A copy of the level turned a quarter clockwise.
		/// </summary>
		public static LevelInfo Rotate(LevelInfo level)
		{
			int rows = level.Grid.Row;
			// A quarter turn swaps the sizes: the new grid has the old row count as its column
			// count.
			return Map(level, new Grid(rows, level.Grid.Column), delegate(int column, int row)
			{
				// Cell (column c, row r) moves to row c, column rows - 1 - r. On 2 rows by 3
				// columns, index 0 becomes 0 * 2 + 1 = 1, the top right of the turned grid.
				return column * rows + rows - 1 - row;
			});
		}

		private static LevelInfo Map(LevelInfo level, Grid grid, Func<int, int, int> map)
		{
			// Every layout list is built anew, so the given level's lists are never changed.
			LevelInfo result = new LevelInfo();
			result.Name = level.Name;
			result.Stage = level.Stage;
			result.Level = level.Level;
			result.Grid = grid;
			result.MaximumMoves = level.MaximumMoves;
			result.AverageMoves = level.AverageMoves;
			result.BestMoves = level.BestMoves;
			result.StartLayout = MapIndices(level.StartLayout, level.Grid.Column, map);
			result.FinishLayout = MapIndices(level.FinishLayout, level.Grid.Column, map);
			result.LockedTiles = MapIndices(level.LockedTiles, level.Grid.Column, map);
			return result;
		}

		private static List<int> MapIndices(List<int> indices, int columns, Func<int, int, int> map)
		{
			List<int> result = new List<int>();
			foreach (int index in indices)
			{
				// Indices are split with the old column count before the map encodes them for the
				// new grid.
				result.Add(map(index % columns, index / columns));
			}
			return result;
		}

		#endregion
	}
}
