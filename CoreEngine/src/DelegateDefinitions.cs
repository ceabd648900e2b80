using Core.Types;

namespace Core.Engine
{
    /// <summary>
    /// Delegate raised when the high scores change.
    /// </summary>
    /// <param name="sender">The high score component.</param>
    /// <param name="highestScore">The highest score.</param>
    public delegate void HighscoresChanged<T>(HighscoreComponent sender, T highestScore) where T : IStorableHighscore;

    /// <summary>
    /// Delegate that says whether an item passes a filter.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <returns>True when the item passes.</returns>
    public delegate bool FilterFunc<A>(A item);
}
