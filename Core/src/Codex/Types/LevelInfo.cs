/*
 * Plain data for one puzzle level: its name, stage and level numbers, board size, three move
 * counts and three integer layout lists.
 */
using System.Collections.Generic;

namespace Codex.Types
{
    public class LevelInfo
    {
        /// <summary>
        /// Starts with a 6 by 6 grid and empty lists, so callers can add to the lists without a
        /// null check.
        /// </summary>
        public LevelInfo()
        {
            this.Grid = new Grid(6, 6);
            this.StartLayout = new List<int>();
            this.FinishLayout = new List<int>();
            this.LockedTiles = new List<int>();
        }
        public string Name;
        public int Stage;
        public int Level;
        public Grid Grid;
        public int MaximumMoves;
        public int AverageMoves;
        public int BestMoves;
        public List<int> StartLayout;
        public List<int> FinishLayout;
        public List<int> LockedTiles;
    }
}
