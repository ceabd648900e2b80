using System;

using Microsoft.Xna.Framework;

using Codex.Types;

using Core.Engine;



namespace Codex

{
    /// <summary>
    /// Delegate for Set Current Level Event
    /// </summary>
    /// <param name="level"></param>
    public delegate void SetCurrentLevelDelegate(LevelInfo level);

    /// <summary>
    /// Delegate for ability to get state from the tile
    /// </summary>
    /// <param name="tile"></param>
    /// <returns></returns>
    public delegate Tile.TileState GetTileStateDelegate(int tile);

    /// <summary>
    /// Delegate called while a level is finishing.
    /// </summary>
    /// <param name="gameTime"></param>
    /// <returns></returns>
    public delegate bool LevelFinishingDelegate(GameTime gameTime);



    /// <summary>
    /// Delegate add set the displaynumbers for moves, puzzel and score.
    /// </summary>
    /// <param name="moveCount"></param>
    /// <param name="puzzle"></param>
    /// <param name="score"></param>
    public delegate void SetDisplayNumberDelegate(int moveCount, LevelInfo puzzle, int score);





}
