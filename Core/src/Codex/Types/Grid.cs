/*
 * Holds a column and row count; LevelInfo uses it with a 6 by 6 default.
 */
namespace Codex.Types
{
    public class Grid
    {
        public Grid() { }
        public Grid(int col, int row)
        {
            this.Column = col;
            this.Row = row;
        }
        public int Column { get; set; }
        public int Row { get; set; }
    }
}
