using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Core.Engine;
using Core.Types;

namespace Codex
{
	/// <summary>
	/// The board and the held tile: the held tile moves along the board's border and is pushed into
	/// a row or column, whose far tile comes out as the new held tile.
	/// </summary>
	public class TileManager : BaseGameObject
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="TileManager"/> class.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="center">The center of the board.</param>
		/// <param name="columns">The board's columns.</param>
		/// <param name="rows">The board's rows.</param>
		public TileManager(GameContext context, Vector2 center, int columns, int rows)
			: base(center, context)
		{
			this.columns = columns;
			this.rows = rows;
			tiles = new Tile[columns * rows];
			for (int i = 0; i < tiles.Length; i++)
			{
				tiles[i] = new Tile();
				tiles[i].State = Tile.TileState.Invisible;
			}
			ActiveTile = new Tile();
			ActiveTile.State = Tile.TileState.Invisible;
		}

		#endregion

		#region Properties

		private const float TileSize = 70f;

		private const float Speed = 1800f;

		private int columns;

		private int rows;

		private Tile[] tiles;

		/// <summary>
		/// Cell of the held tile, always just off the board: column -1 or columns, or row -1 or
		/// rows.
		/// </summary>
		private int heldColumn;

		private int heldRow;

		private int moveCount;

		private bool isInputOn;

		private Dictionary<Tile.TileState, Texture2D> textures = new Dictionary<Tile.TileState, Texture2D>();

		private Texture2D haloTexture;

		private SoundEffect negativeBeep;

		/// <summary>
		/// The held tile, outside the board on its border.
		/// </summary>
		public Tile ActiveTile { get; private set; }

		#endregion

		#region Methods

		#region Interface Public Methods

		public override void LoadContent()
		{
			base.LoadContent();
			textures[Tile.TileState.Plain] = gameContext.Game.Content.Load<Texture2D>(@"Images\Tile_Plain");
			textures[Tile.TileState.Marked] = gameContext.Game.Content.Load<Texture2D>(@"Images\Tile_Marked");
			textures[Tile.TileState.Locked] = gameContext.Game.Content.Load<Texture2D>(@"Images\Tile_Locked");
			haloTexture = gameContext.Game.Content.Load<Texture2D>(@"Images\Tile_Halo");
			negativeBeep = gameContext.Game.Content.Load<SoundEffect>(@"Audio\negativebeep");

			gameContext.InputManager[GameState.Play].OnMoveUp += MoveUp;
			gameContext.InputManager[GameState.Play].OnMoveDown += MoveDown;
			gameContext.InputManager[GameState.Play].OnMoveLeft += MoveLeft;
			gameContext.InputManager[GameState.Play].OnMoveRight += MoveRight;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			// At 1800 per second and 1/60 s per frame, tiles move 30 per frame.
			float distance = Speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
			foreach (Tile tile in tiles)
			{
				tile.Move(distance);
			}
			ActiveTile.Move(distance);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			foreach (Tile tile in tiles)
			{
				DrawTile(tile);
			}
			DrawTile(ActiveTile);
			if (ActiveTile.ActiveHalo)
			{
				DrawTexture(haloTexture, ActiveTile.Position);
			}
		}

		/// <summary>
		/// The state of the board tile at index (row * columns + column).
		/// </summary>
		public Tile.TileState GetTileState(int index)
		{
			return tiles[index].State;
		}

		/// <summary>
		/// The pushes made since the level was built.
		/// </summary>
		public int GetMoveCount()
		{
			return moveCount;
		}

		/// <summary>
		/// Builds the board for the level: StartLayout Marked, LockedTiles Locked, the rest Plain, all off the
		/// screen; the held tile Plain at the top of the left side; no moves.
		/// </summary>
		public void CreateLevel(object sender, LevelEventArgs args)
		{
			for (int i = 0; i < tiles.Length; i++)
			{
				tiles[i] = new Tile();
				// StartLayout is checked first, so an index listed in both is Marked. A new Tile
				// is Plain, the enum's first value.
				if (args.LevelInfo.StartLayout.Contains(i))
				{
					tiles[i].State = Tile.TileState.Marked;
				}
				else if (args.LevelInfo.LockedTiles.Contains(i))
				{
					tiles[i].State = Tile.TileState.Locked;
				}
				// Index to cell: with 5 columns, index 7 is column 2, row 1.
				tiles[i].Target = CellPosition(i % columns, i / columns);
				// Each tile starts a screen height above its cell so it flies in at Speed.
				tiles[i].Position = tiles[i].Target - new Vector2(0, GlobalDefaults.DefaultHeight);
			}
			ActiveTile = new Tile();
			// Column -1, row 0 is just left of the top row.
			heldColumn = -1;
			heldRow = 0;
			ActiveTile.Target = CellPosition(heldColumn, heldRow);
			ActiveTile.Position = ActiveTile.Target - new Vector2(0, GlobalDefaults.DefaultHeight);
			moveCount = 0;
		}

		/// <summary>
		/// Turns input off before the level is built.
		/// </summary>
		public void DoLevelStart(object sender, LevelEventArgs args)
		{
			isInputOn = false;
		}

		/// <summary>
		/// Finished once all tiles have flown in.
		/// </summary>
		public void DoLevelStarting(object sender, LevelEventArgs args)
		{
			// IsHome checks only the board tiles, not the held tile.
			args.Finished = IsHome();
		}

		/// <summary>
		/// Turns input and the halo on.
		/// </summary>
		public void DoLevelStarted(object sender, LevelEventArgs args)
		{
			isInputOn = true;
			ActiveTile.ActiveHalo = true;
		}

		/// <summary>
		/// Turns input off and sends the tiles off the screen.
		/// </summary>
		public void LevelFinishBegin(object sender, LevelEventArgs args)
		{
			isInputOn = false;
			foreach (Tile tile in tiles)
			{
				tile.Target += new Vector2(0, GlobalDefaults.DefaultHeight);
			}
		}

		/// <summary>
		/// Finished once all tiles are gone.
		/// </summary>
		public void LevelFinishing(object sender, LevelEventArgs args)
		{
			args.Finished = IsHome();
		}

		/// <summary>
		/// OnMoveUp: moves or pushes the held tile up.
		/// </summary>
		public void MoveUp(object sender, InputEventArgs eventArgs)
		{
			Move(0, -1);
		}

		/// <summary>
		/// OnMoveDown: moves or pushes the held tile down.
		/// </summary>
		public void MoveDown(object sender, InputEventArgs eventArgs)
		{
			Move(0, 1);
		}

		/// <summary>
		/// OnMoveLeft: moves or pushes the held tile left.
		/// </summary>
		public void MoveLeft(object sender, InputEventArgs eventArgs)
		{
			Move(-1, 0);
		}

		/// <summary>
		/// OnMoveRight: moves or pushes the held tile right.
		/// </summary>
		public void MoveRight(object sender, InputEventArgs eventArgs)
		{
			Move(1, 0);
		}

		#endregion

		/// <summary>
		/// Moves the held tile one lane along the border, turning the corner past a side's end, or pushes
		/// it into the board; a step away from the board does nothing.
		/// </summary>
		private void Move(int dx, int dy)
		{
			if (!isInputOn)
			{
				return;
			}
			int column = heldColumn + dx;
			int row = heldRow + dy;
			if (column < -1 || column > columns || row < -1 || row > rows)
			{
				return;
			}
			bool inColumns = column >= 0 && column < columns;
			bool inRows = row >= 0 && row < rows;
			// The held tile is always off the board, so a step that lands on the board is a push.
			if (inColumns && inRows)
			{
				Push(dx, dy);
				return;
			}
			// Past a corner both values are out of range. Clamping moves the tile onto the first
			// or last lane of the side it turns onto. With a 5 × 5 board, moving down from (-1, 4)
			// gives (-1, 5), which clamps to (0, 5), under column 0.
			if (!inColumns && !inRows)
			{
				if (dx != 0)
				{
					row = Math.Max(0, Math.Min(rows - 1, row));
				}
				else
				{
					column = Math.Max(0, Math.Min(columns - 1, column));
				}
			}
			heldColumn = column;
			heldRow = row;
			ActiveTile.Target = CellPosition(heldColumn, heldRow);
		}

		/// <summary>
		/// Pushes the held tile into its row or column; the far tile becomes the held tile on the opposite side.
		/// A line with a Locked tile doesn't move.
		/// </summary>
		private void Push(int dx, int dy)
		{
			int count = dx != 0 ? columns : rows;
			int[] line = new int[count];
			for (int i = 0; i < count; i++)
			{
				// Cells of the pushed line, nearest first. Held at (-1, 2) and pushing right with
				// 5 columns gives indices 10 to 14.
				line[i] = (heldRow + dy * (i + 1)) * columns + heldColumn + dx * (i + 1);
				// Every cell is checked before anything moves, so a Locked tile leaves the board
				// unchanged.
				if (tiles[line[i]].State == Tile.TileState.Locked)
				{
					negativeBeep.Play();
					return;
				}
			}
			Tile pushedOut = tiles[line[count - 1]];
			// Shifting from the far end reads each tile before its cell is overwritten.
			for (int i = count - 1; i > 0; i--)
			{
				tiles[line[i]] = tiles[line[i - 1]];
			}
			tiles[line[0]] = ActiveTile;
			// The halo passes with the held role to the tile pushed out.
			pushedOut.ActiveHalo = ActiveTile.ActiveHalo;
			ActiveTile.ActiveHalo = false;
			ActiveTile = pushedOut;
			// The new held tile sits on the opposite side. From column -1 with 5 columns, -1 + 6 =
			// 5.
			heldColumn += dx * (count + 1);
			heldRow += dy * (count + 1);
			// Only the line's tiles get new targets and slide; the rest keep theirs.
			foreach (int index in line)
			{
				tiles[index].Target = CellPosition(index % columns, index / columns);
			}
			ActiveTile.Target = CellPosition(heldColumn, heldRow);
			moveCount++;
		}

		private Vector2 CellPosition(int column, int row)
		{
			// Cells are TileSize apart around position. With 5 columns, column 0 is 140 left of it
			// and column -1 is 210 left.
			return position + new Vector2((column - (columns - 1) / 2f) * TileSize, (row - (rows - 1) / 2f) * TileSize);
		}

		private bool IsHome()
		{
			foreach (Tile tile in tiles)
			{
				if (!tile.IsHome)
				{
					return false;
				}
			}
			return true;
		}

		private void DrawTile(Tile tile)
		{
			Texture2D texture;
			// Invisible has no texture, so those tiles are not drawn.
			if (textures.TryGetValue(tile.State, out texture))
			{
				DrawTexture(texture, tile.Position);
			}
		}

		private void DrawTexture(Texture2D texture, Vector2 at)
		{
			gameContext.SpriteBatch.Draw(texture, at, null, Color.White, 0f,
				new Vector2(texture.Width / 2, texture.Height / 2), scale.X, SpriteEffects.None, 0.5f);
		}

		#endregion
	}
}
