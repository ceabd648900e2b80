namespace Codex
{
    /// <summary>
    /// The specific play state.
    /// </summary>

    public enum GamePlayState
    {

        /// <summary>
        /// The beging state seconds before we animate tiles from off screen to on screen.
        /// </summary>
        LevelBeginStarted,
        /// <summary>
        /// When animating tiles from off screen to on screen.
        /// </summary>
        LevelBeginning,
        /// <summary>
        /// A slit second after the animate stops
        /// </summary>
        LevelBegan,
        /// <summary>
        /// That state when the timer has started and the player has an opportunity to solve the puzzle.
        /// </summary>
        LevelInProgress,
        /// <summary>
        /// The player has pressed previous or next and we are about to animate the tiles off the the screen.
        /// </summary>
        LevelFinishStarted,
        /// <summary>
        /// We are in the animate off screen state.
        /// </summary>
        LevelFinishing,
        /// <summary>
        /// The animate off screen has finished.
        /// </summary>
        LevelFinished,
        /// <summary>
        /// When the square state has no more elements to rotate and there are no more levels to go to.
        /// </summary>
        FinishedGame
    }
}
