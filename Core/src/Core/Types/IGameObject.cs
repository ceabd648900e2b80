/*
 * Declares the contract for game entities: loading and unloading content, initialization,
 * per-frame update and draw, collision with another entity, and properties for position, motion,
 * rotation, size, colors, collision mask and a deletion flag. Two parameterless delegate types,
 * one for void callbacks and one for int callbacks, sit alongside it.
 */
using Microsoft.Xna.Framework;

namespace Core.Types
{
    public delegate void GenericVoidCallbackDelegate();
    public delegate int GenericIntCallbackDelegate();

    public interface IGameObject
    {
        void LoadContent();
        void UnloadContent();
        void Initialize();

        void Collide(IGameObject collisionObject);

        void Update(GameTime gameTime);
        Vector2 Position { get; set; }
        Vector2 Center { get; set; }
        Vector2 Velocity { get; set; }

        void Draw(GameTime gameTime);

        bool MarkedForDeletion { get; set; }

        string DebugText { get; }

        Microsoft.Xna.Framework.Graphics.Color[] ObjectColor { get; }

        int CollisionMask { get; set; }

        float Rotation { get; set; }

        float Width { get; }
        float Height { get; }
    }
}
