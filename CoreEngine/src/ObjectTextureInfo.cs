using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Core.Engine
{
    /// <summary>
    /// Contains information about a Texture as it's rendered into the world
    /// </summary>
    public class ObjectTextureInfo
    {
        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="texture">Texture image for this object</param>
        /// <param name="position">Position to place the texture image</param>
        /// <param name="origin">Offset from position to use as center for the object</param>
        /// <param name="rotation">Angle of object image</param>
        /// <param name="scale">Scale of object</param>
        public ObjectTextureInfo(Texture2D texture, Vector2 position, Vector2 origin, float rotation, float scale)
        {
            // Default shadow offset; DropShadow stays false, so no shadow is drawn until it is
            // turned on.
            DropShadowOffset = new Vector2(3, 5);
         
            Texture = texture;
            Position = position;
            Origin = origin;
            Rotation = rotation;
            // White tint leaves the texture's colours unchanged.
            Color = Color.White;
            Scale = scale;
        }

     /// <summary>
     /// Copy constructor
     /// </summary>
        public ObjectTextureInfo(ObjectTextureInfo copy)
        {
            DropShadow = copy.DropShadow;
            DropShadowOffset = copy.DropShadowOffset;
         
            Texture = copy.Texture;
            Position = copy.Position;
            Origin = copy.Origin;
            Rotation = copy.Rotation;
            Color = copy.Color;
            Scale = copy.Scale;
        }

        /// <summary>
        /// Texture image for this object
        /// </summary>
        public Texture2D Texture
        {
            get;
            set;
        }

        /// <summary>
        /// Position to place the texture image
        /// </summary>
        public Vector2 Position
        {
            get;
            set;
        }

        /// <summary>
        /// Offset from position to use as center for the object
        /// </summary>
        public Vector2 Origin
        {
            get;
            set;
        }

        /// <summary>
        /// Angle of object image
        /// </summary>
        public float Rotation
        {
            get;
            set;
        }

        /// <summary>
        /// Tint applied to the texture.
        /// </summary>
        public Color Color
        {
            get;
            set;
        }

        /// <summary>
        /// Scale of object
        /// </summary>
        public float Scale
        {
            get;
            set;
        }

        /// <summary>
        /// Whether or not the object has a drop shadow
        /// </summary>
        public bool DropShadow
        {
            get;
            set;
        }

        /// <summary>
        /// Offset where to move the drop shadow
        /// </summary>
        public Vector2 DropShadowOffset
        {
            get;
            set;
        }

        /// <summary>
        /// Static and writable, so a change here affects the shadow of every object. Near black at
        /// about half opacity.
        /// </summary>
        public static Color DropShadowColor = new Color(20, 20, 20, 128);
    }
}
