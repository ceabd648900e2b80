/*
 * One instance is built from the Game and carries what the screens share: a graphics device
 * manager for that game, object and input managers keyed by state, fonts by name and levels by
 * number. The scale starts at one and player one is current. Logger, MusicManager,
 * HighScoreComponent, Transition and SpriteBatch stay null until they are assigned.
 */
using System.Collections.Generic;
using Codex.Types;
using Core.Types;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Core.Engine
{
    /// <summary>
    /// Holds what the game's objects share: the game, its screens, input, fonts, levels and services.
    /// </summary>
    public class GameContext
    {
        /// <summary>
        /// Starts at the enum's default value, and PreviousState holds that same value until the
        /// first real change.
        /// </summary>
        private GameState state;

        public GameContext(Game game)
        {
            Game = game;
            Graphics = new GraphicsDeviceManager(game);
            ObjectManagers = new Dictionary<GameState, GameObjectManager>();
            InputManager = new Dictionary<GameState, InputManager>();
            Fonts = new Dictionary<string, SpriteFont>();
            Levels = new Dictionary<int, LevelInfo>();
            SignedInGamerIndex = new List<PlayerIndex>();
            GlobalScale = Vector2.One;
            CurrentPlayerIndex = PlayerIndex.One;
        }

        public Game Game { get; private set; }
        public GraphicsDeviceManager Graphics { get; private set; }
        public Dictionary<GameState, GameObjectManager> ObjectManagers { get; private set; }
        public Dictionary<GameState, InputManager> InputManager { get; private set; }
        public Dictionary<string, SpriteFont> Fonts { get; private set; }
        public Dictionary<int, LevelInfo> Levels { get; private set; }
        public List<PlayerIndex> SignedInGamerIndex { get; private set; }
        public Vector2 GlobalScale { get; set; }
        public PlayerIndex CurrentPlayerIndex { get; set; }
        public Logger Logger { get; set; }
        public MusicManager MusicManager { get; set; }
        public HighscoreComponent HighScoreComponent { get; set; }
        public ITransition Transition { get; set; }
        public SpriteBatch SpriteBatch { get; set; }

        /// <summary>
        /// The state before the last change of State.
        /// </summary>
        public GameState PreviousState { get; private set; }

        /// <summary>
        /// The current state; setting another one keeps the one before as PreviousState.
        /// </summary>
        public GameState State
        {
            get { return state; }
            set
            {
                // Assigning the current state again changes nothing. For example, MainMenu, then
                // Play, then Play again still leaves MainMenu as PreviousState.
                if (value != state)
                {
                    PreviousState = state;
                    state = value;
                }
            }
        }
    }
}
