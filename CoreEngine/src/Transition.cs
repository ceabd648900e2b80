using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Core.Engine
{
    /// <summary>
    /// Fades the screen to black, changes the game state and fades back in.
    /// </summary>
    public class Transition : ITransition
    {
        /// <summary>
        /// Each fade direction lasts this long, so a full transition takes twice this: 0.5 s out to
        /// black and 0.5 s back in.
        /// </summary>
        private const float FadeSeconds = 0.5f;

        private GameContext gameContext;
        private Texture2D blackTexture;
        private float alpha;
        private float direction;

        public Transition(GameContext context)
        {
            gameContext = context;
            TransitionInProgress = GameState.NoOp;
        }

        /// <summary>
        /// True while the screen fades out or in.
        /// </summary>
        public bool IsTransitioning
        {
            // Only direction marks a fade. It is 0 when idle, 1 while darkening and -1 while
            // lightening.
            get { return direction != 0; }
        }

        /// <summary>
        /// The state the fade goes to; NoOp when none is under way.
        /// </summary>
        public GameState TransitionInProgress { get; private set; }

        /// <summary>
        /// Unless a fade is under way, fades to black, sets the state and fades back in.
        /// </summary>
        public void FadeTransition(GameState state)
        {
            // A request made during a fade is dropped, and the first target state is kept.
            if (!IsTransitioning)
            {
                TransitionInProgress = state;
                direction = 1;
            }
        }

        /// <summary>
        /// Fades in from black.
        /// </summary>
        public void FadeIn()
        {
            // If this is called while fading out, the black point is never reached, so the pending
            // state is not applied and is reset to NoOp when the fade ends.
            alpha = 1;
            direction = -1;
        }

        public void LoadContent()
        {
            blackTexture = gameContext.Game.Content.Load<Texture2D>(@"Images\Black");
        }

        /// <summary>
        /// Advances the fade by the frame's time and draws the black over the screen.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            // Each frame moves alpha by the elapsed time over FadeSeconds. For example, a 0.05 s
            // frame moves it by 0.1, so each half takes 10 such frames.
            alpha += direction * (float)gameTime.ElapsedGameTime.TotalSeconds / FadeSeconds;
            if (direction > 0 && alpha >= 1)
            {
                alpha = 1;
                direction = -1;
                // When the context is UnStable at full black, the target is not applied, but the
                // fade still runs back in and ends.
                if (gameContext.State != GameState.UnStable)
                {
                    gameContext.State = TransitionInProgress;
                }
            }
            else if (direction < 0 && alpha <= 0)
            {
                alpha = 0;
                direction = 0;
                TransitionInProgress = GameState.NoOp;
            }

            // Both branches above clamp alpha to 0..1, so the byte cast below stays within 0..255.
            if (alpha > 0)
            {
                Viewport viewport = gameContext.Game.GraphicsDevice.Viewport;
                gameContext.SpriteBatch.Draw(blackTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color(255, 255, 255, (byte)(alpha * 255)));
            }
        }
    }
}
