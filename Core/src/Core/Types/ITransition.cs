/*
 * Contract for a screen fade that moves the game to a GameState and reports whether it is still
 * running.
 */
namespace Core.Types
{
    public interface ITransition
    {
        void FadeIn();
        void LoadContent();
        bool IsTransitioning { get; }
        void FadeTransition(GameState state);
        void Draw(Microsoft.Xna.Framework.GameTime gameTime);
        GameState TransitionInProgress { get; }
    }
}
