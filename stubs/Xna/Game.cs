// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework): the game loop, driven by the steps on standard input.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex { One, Two, Three, Four }

    public class GameTime
    {
        public GameTime(TimeSpan totalRealTime, TimeSpan elapsedRealTime, TimeSpan totalGameTime, TimeSpan elapsedGameTime)
        {
            TotalRealTime = totalRealTime;
            ElapsedRealTime = elapsedRealTime;
            TotalGameTime = totalGameTime;
            ElapsedGameTime = elapsedGameTime;
        }
        public TimeSpan TotalRealTime { get; internal set; }
        public TimeSpan ElapsedRealTime { get; internal set; }
        public TimeSpan TotalGameTime { get; internal set; }
        public TimeSpan ElapsedGameTime { get; internal set; }
    }

    public interface IGameComponent
    {
        void Initialize();
    }

    public interface IGraphicsDeviceManager
    {
        void CreateDevice();
    }

    public class GameComponent : IGameComponent, IDisposable
    {
        private bool enabled = true;

        public GameComponent(Game game)
        {
            Game = game;
        }

        public Game Game { get; private set; }

        public bool Enabled
        {
            get { return enabled; }
            set
            {
                if (enabled != value)
                {
                    enabled = value;
                    OnEnabledChanged(this, EventArgs.Empty);
                }
            }
        }

        public virtual void Initialize() { }

        public virtual void Update(GameTime gameTime) { }

        protected virtual void OnEnabledChanged(object sender, EventArgs args) { }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        public bool Visible { get; set; }
        public int DrawOrder { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public override void Initialize()
        {
            base.Initialize();
            LoadContent();
        }

        public virtual void Draw(GameTime gameTime) { }
        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }
    }

    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        private readonly Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        protected override void InsertItem(int index, IGameComponent item)
        {
            base.InsertItem(index, item);
            if (game.IsInitialized)
            {
                item.Initialize();
            }
        }
    }

    public class Game : IDisposable
    {
        private static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 60);
        private bool exitRequested;

        public Game()
        {
            Components = new GameComponentCollection(this);
            Content = new ContentManager(null);
            IsFixedTimeStep = true;
        }

        internal GraphicsDeviceManager GraphicsDeviceManager { get; set; }
        internal bool IsInitialized { get; private set; }

        public GameComponentCollection Components { get; private set; }
        public ContentManager Content { get; set; }
        public bool IsFixedTimeStep { get; set; }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsDeviceManager == null ? null : GraphicsDeviceManager.GraphicsDevice; }
        }

        public void Run()
        {
            if (GraphicsDeviceManager == null)
            {
                throw new InvalidOperationException("No Graphics Device Service");
            }
            exitRequested = false;
            Steps.Reset();
            Screen.Reset();
            GamerServices.SignedInGamer.SignOutAll();
            ((IGraphicsDeviceManager)GraphicsDeviceManager).CreateDevice();
            Initialize();

            TimeSpan total = TimeSpan.Zero;
            // Frames come from Steps.NextFrame, not a clock, so the loop also ends when the steps
            // run out; XNA loops until Exit.
            while (!exitRequested && Steps.NextFrame())
            {
                total += FrameTime;
                // Each frame adds exactly 1/60 s, and real time equals game time, whatever
                // IsFixedTimeStep says; XNA measures real time from the clock.
                GameTime gameTime = new GameTime(total, FrameTime, total, FrameTime);
                Screen.BeginFrame();
                Update(gameTime);
                Draw(gameTime);
                Screen.EndFrame(total, Steps.Snapshot);
            }
            UnloadContent();
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            foreach (IGameComponent component in Components.ToList())
            {
                component.Initialize();
            }
            IsInitialized = true;
            LoadContent();
        }

        protected virtual void LoadContent() { }
        protected virtual void UnloadContent() { }

        protected virtual void Update(GameTime gameTime)
        {
            // Components update in the order they were added; XNA sorts them by UpdateOrder, which
            // this stub lacks.
            foreach (GameComponent component in Components.OfType<GameComponent>().ToList())
            {
                if (component.Enabled)
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in Components.OfType<DrawableGameComponent>().OrderBy(c => c.DrawOrder).ToList())
            {
                if (component.Visible)
                {
                    component.Draw(gameTime);
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (IDisposable component in Components.OfType<IDisposable>().ToList())
                {
                    component.Dispose();
                }
            }
        }
    }

    public class GraphicsDeviceManager : IGraphicsDeviceManager
    {
        private int width = 1280;
        private int height = 720;

        public GraphicsDeviceManager(Game game)
        {
            game.GraphicsDeviceManager = this;
            PreferredBackBufferWidth = width;
            PreferredBackBufferHeight = height;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }

        public void ApplyChanges()
        {
            width = PreferredBackBufferWidth;
            height = PreferredBackBufferHeight;
            if (GraphicsDevice != null)
            {
                GraphicsDevice.Viewport = new Viewport { Width = width, Height = height };
            }
        }

        public void ToggleFullScreen()
        {
            // Only flips the flag; XNA switches the window between full screen and windowed.
            IsFullScreen = !IsFullScreen;
        }

        void IGraphicsDeviceManager.CreateDevice()
        {
            GraphicsDevice = new GraphicsDevice(width, height);
        }
    }
}
