/*
 * Shared writable statics for a 1280 by 720 screen: its size, center and corner points, plus a log
 * format string.
 */
using Microsoft.Xna.Framework;

namespace Core.Types
{
    public class GlobalDefaults
    {
        /// <summary>
        /// Argument 0 is printed twice, first as a short date and then as a short time, followed by
        /// arguments 1 and 2 joined by a colon.
        /// </summary>
        public static string LogFormat = "{0:d} {0:t} {1}:{2}";
        public static Vector2 DefaultDimensions = new Vector2(1280, 720);
        /// <summary>
        /// Integer division gives (640, 360).
        /// </summary>
        public static Vector2 DefaultCenter = new Vector2(1280 / 2, 720 / 2);
        public static Vector2 MaximumDimensions = new Vector2(1280, 720);
        /// <summary>
        /// Static initializers run in text order, so MaximumDimensions must stay above this line or
        /// this center would come out as (0, 0).
        /// </summary>
        public static Vector2 MaximumCenter = new Vector2(MaximumDimensions.X/2, MaximumDimensions.Y/2);
        public static Vector2 TopLeft = new Vector2(0,0);
        public static Vector2 TopRight = new Vector2(1280, 0);
        public static Vector2 BottomRight = new Vector2(1280, 720);
        public static Vector2 BottomLeft = new Vector2(0, 720);
        public static float DefaultWidth = 1280;
        public static float DefaultHeight = 720;
    }
}
