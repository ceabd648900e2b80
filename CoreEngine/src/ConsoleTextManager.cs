namespace Core.Engine
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Core.Types;

    /// <summary>
    /// Class manages debug screen output for tracked objects.  This class is meant to aide
    /// debugging, but is not meant to be used in a release build.
    /// </summary>
    public class ConsoleTextManager : BaseGameObject
    {
        #region Local Variables
        // This dictionary is used for static information on the given name of the tracking object
        // as well as a string value returned by a specified property on the tracking object.
        // The Key is the name of the window string that will be printed to the screen.
        private Dictionary<string, IGameObject> trackingObjects = null;
        private string displayText;
        #endregion

        #region Public Methods
        /// <summary>
        /// Initializes a new instance of the ConsoleTextManager class.
        /// </summary>
        /// <param name="pos">Position</param>
        /// <param name="context">GameContext</param>
        public ConsoleTextManager(Vector2 pos, GameContext context)
            : base(pos, context)
        {
            this.trackingObjects = new Dictionary<string, IGameObject>();
        }
        /// <summary>
        /// Tracks the given object with the designated identifier key.
        /// </summary>
        /// <param name="identifier">Key used by ConsoleTextManager</param>
        /// <param name="trackingObject">IGameObject to track.</param>
        public void Track(string identifier, IGameObject trackingObject)
        {
            // Dictionary.Add throws ArgumentException if the identifier is already tracked; call
            // StopTracking first to replace an entry.
            this.trackingObjects.Add(identifier, trackingObject);
        }

        /// <summary>
        /// Stop Tracking an object, and remove it from the console
        /// </summary>
        /// <param name="identifier">Key used to track the object.</param>
        public void StopTracking(string identifier)
        {
            // Removing an identifier that is not tracked does nothing.
            this.trackingObjects.Remove(identifier);
        }

        /// <summary>
        /// Console text manager.
        /// </summary>
        /// <param name="gameTime">GameTime Object</param>
        public override void Draw(GameTime gameTime)
        {
            // Only calls DrawString and never Begin or End, so it must run between the caller's
            // SpriteBatch.Begin and End.
            Vector2 outputPosition;
            Viewport viewport = gameContext.Game.GraphicsDevice.Viewport;

            Rectangle rect = viewport.TitleSafeArea;

            // Lines start at the top-left corner of the title safe area and step down a fixed 20
            // units, not the font's line spacing. For example, three entries draw at Top, Top+20
            // and Top+40.
            outputPosition = new Vector2(rect.Left, gameContext.Game.GraphicsDevice.Viewport.TitleSafeArea.Top);
            // DebugText is read on every draw. Calling Track or StopTracking from inside it would
            // change the dictionary during enumeration, and that throws.
            foreach (KeyValuePair<string, IGameObject> pair in this.trackingObjects)
            {
                displayText = string.Format("{0} - {1}", pair.Key, pair.Value.DebugText);
                gameContext.SpriteBatch.DrawString(gameContext.Fonts["CourierNew14"],
                    displayText, outputPosition, Color.Yellow);
                outputPosition.Y = outputPosition.Y + 20.0f;
            }
        }
        #endregion
    }
}
