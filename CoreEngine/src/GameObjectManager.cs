/*
 * Keeps one screen's objects in a list and passes each lifecycle call to every object in the order
 * they were added, so earlier objects are initialized, loaded, updated and drawn before later
 * ones. The context given to the constructor is not stored.
 */
using System.Collections.Generic;
using Core.Types;
using Microsoft.Xna.Framework;

namespace Core.Engine
{
    /// <summary>
    /// Holds the objects of one screen and passes each call on to them in the order they were added.
    /// </summary>
    public class GameObjectManager
    {
        private List<IGameObject> gameObjects;

        public GameObjectManager(GameContext context)
        {
            gameObjects = new List<IGameObject>();
        }

        /// <summary>
        /// Duplicates are not checked, so an object added twice receives every call twice.
        /// </summary>
        public void Add(IGameObject gameObject)
        {
            gameObjects.Add(gameObject);
        }

        public void Initialize()
        {
            foreach (IGameObject obj in gameObjects)
            {
                obj.Initialize();
            }
        }

        public void LoadContent()
        {
            foreach (IGameObject obj in gameObjects)
            {
                obj.LoadContent();
            }
        }

        public void UnloadContent()
        {
            foreach (IGameObject obj in gameObjects)
            {
                obj.UnloadContent();
            }
        }

        /// <summary>
        /// Nothing may be added while one of these passes runs, because changing the list during a
        /// foreach throws InvalidOperationException.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            foreach (IGameObject obj in gameObjects)
            {
                obj.Update(gameTime);
            }
        }

        public void Draw(GameTime gameTime)
        {
            foreach (IGameObject obj in gameObjects)
            {
                obj.Draw(gameTime);
            }
        }
    }
}
