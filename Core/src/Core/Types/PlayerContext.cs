/*
 * Holds per-player state for play: the current puzzle and level, the move count, flow and retry
 * flags, highscores, trophy and personal best maps, and input and idle timings. The constructor
 * creates everything that must not start null. CurrentLevel stays null until it is assigned.
 */
using System;
using System.Collections.Generic;
using Codex.Types;

namespace Core.Types
{
    public class PlayerContext
    {
        public PlayerContext()
        {
            this.LastInput = TimeSpan.FromMilliseconds(0);
            this.IdleTime = TimeSpan.FromMilliseconds(0);
            this.LastIdleTime = TimeSpan.FromMilliseconds(0);
            // Sized from MaxAggregateCount (500) at construction, so later changes to that static
            // don't resize the array; every slot starts null.
            this.CurrentLevelHighscores = new Highscore[LeaderboardContext<Highscore>.MaxAggregateCount];
            this.CurrentPlayerHighscore = new Highscore();
            this.Trophies = new Dictionary<int, int>();
            this.PersonalBest = new Dictionary<int, int>();
            // Puzzle numbering starts at 1 here.
            this.CurrentPuzzle = 1;
            this.IsFlowStarted = false;
        }
        public int CurrentPuzzle { get; set; }
        public int MoveCounter { get; set; }
        public bool IsFlowStarted { get; set; }
        public bool IsTryingForGold { get; set; }
        public bool ResetLevelRequested { get; set; }
        public LevelInfo CurrentLevel { get; set; }
        public Highscore[] CurrentLevelHighscores;	// Why array instead of List? - List uses an array underneath anyway
        public Highscore CurrentPlayerHighscore { get; set; }

        public Dictionary<int, int> Trophies;
        public Dictionary<int, int> PersonalBest;

		public TimeSpan LastInput { get; set; }
		public TimeSpan IdleTime { get; set; }
		public TimeSpan LastIdleTime { get; set; }
		/// <summary>
		/// Not set in the constructor, so it starts at TimeSpan.Zero.
		/// </summary>
		public TimeSpan TotalPuzzleTime { get; set; }
        public bool IsSignedIn { get; set; }
        public int LastStage { get; set; }
    }
}
