namespace Core.Engine
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// This subclass simply makes an object on screen pan opening and closing.
    /// </summary>
    public class PanningObject : ObjectTextureInfo
    {
        #region Local Variables
        private bool growing;
        #endregion
        #region Public Methods

        /// <summary>
        /// INITIALIZE a temporary pan object
        /// </summary>
        /// <param name="texture">Texture</param>
        /// <param name="position">Position</param>
        /// <param name="origin">Origin</param>
        /// <param name="scale">Scale</param>
        public PanningObject(
            Texture2D texture,
            Vector2 position,
            Vector2 origin,
            float scale)
            : base(texture, position, origin, 0.0f, scale)
        {
            // Starts in the shrinking phase. If the initial scale is at or below 1.0, the first
            // Update switches to growing.
            growing = false;
        }

        /// <summary>
        /// UPDATE Pans Object
        /// </summary>
        /// <param name="gameTime">GameTime object</param>
        public void Update(GameTime gameTime)
        {
            if (growing)
            {
                if (Scale < 1.25f)
                {
                    // Rate is 0.005 scale per second of game time, so one sweep from 1.0 to 1.25
                    // takes 50 seconds. The last step can pass 1.25 slightly before the direction
                    // flips.
                    Scale += (float)gameTime.ElapsedGameTime.TotalSeconds * 0.005f;
                }
                else
                {
                    growing = false;
                }
            }
            else
            {
                if (Scale > 1.0f)
                {
                    // The last step can drop slightly below 1.0 before the direction flips.
                    Scale -= (float)gameTime.ElapsedGameTime.TotalSeconds * 0.005f;
                }
                else
                {
                    growing = true;
                }
            }
        }
        #endregion
    }

}
