// Stand-in for the XNA Framework 3.1, written from the project's calls: the game loop, its
// components and services, and the trace of what each frame does.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Writes one line for each thing a frame does to the file that XNA_TRACE names, each line
    /// starting with the frame number (0 before the first Update). Drivers may set Writer.
    /// </summary>
    public static class XnaTrace
    {
        /// <summary>
        /// XnaTrace has no counterpart in XNA. The writer is opened once, when the class is first
        /// used, from the path in XNA_TRACE; with that variable unset or empty, Writer stays null
        /// and every trace call does nothing.
        /// </summary>
        public static TextWriter Writer = Open(Environment.GetEnvironmentVariable("XNA_TRACE"));
        public static int Frame;

        private static TextWriter Open(string path)
        {
            return string.IsNullOrEmpty(path) ? null : new StreamWriter(path);
        }

        internal static void Write(string line)
        {
            if (Writer != null)
                Writer.WriteLine(Frame + " " + line);
        }

        internal static void Flush()
        {
            if (Writer != null)
                Writer.Flush();
        }

        internal static string Format(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public class GameTime
    {
        private TimeSpan elapsedGameTime;

        public GameTime(TimeSpan elapsedGameTime)
        {
            this.elapsedGameTime = elapsedGameTime;
        }

        public TimeSpan ElapsedGameTime { get { return elapsedGameTime; } }
    }

    public class GameServiceContainer : IServiceProvider
    {
        private Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Throws ArgumentException when a service of that type is already there.
        /// </summary>
        public void AddService(Type type, object provider)
        {
            services.Add(type, provider);
        }

        public object GetService(Type type)
        {
            object service;
            services.TryGetValue(type, out service);
            return service;
        }

        public void RemoveService(Type type)
        {
            services.Remove(type);
        }
    }

    public class GameComponent
    {
        private Game game;

        public GameComponent(Game game)
        {
            this.game = game;
            Enabled = true;
        }

        public Game Game { get { return game; } }
        public bool Enabled { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }
    }

    public class DrawableGameComponent : GameComponent
    {
        public DrawableGameComponent(Game game) : base(game)
        {
            Visible = true;
        }

        public bool Visible { get; set; }
        public GraphicsDevice GraphicsDevice { get { return Game.GraphicsDevice; } }

        public override void Initialize()
        {
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    public class GameComponentCollection : Collection<GameComponent>
    {
        private Game game;

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// A component added to a game that has been initialized is initialized at once.
        /// </summary>
        protected override void InsertItem(int index, GameComponent item)
        {
            base.InsertItem(index, item);
            if (game.initialized)
                item.Initialize();
        }
    }

    public class GraphicsDeviceManager
    {
        private GraphicsDevice graphicsDevice;

        /// <summary>
        /// Unlike XNA, whose GraphicsDeviceManager adds itself to game.Services as
        /// IGraphicsDeviceService and IGraphicsDeviceManager, this one only hands itself to the
        /// game, so GetService for those types gives null.
        /// </summary>
        public GraphicsDeviceManager(Game game)
        {
            game.graphicsDeviceManager = this;
            PreferredBackBufferWidth = 800;
            PreferredBackBufferHeight = 600;
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }

        public void ApplyChanges()
        {
            if (graphicsDevice != null)
                graphicsDevice.Reset(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }

        internal void CreateDevice()
        {
            graphicsDevice = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    /// <summary>
    /// Runs fixed 1/60 s frames back to back, with no display to wait for, until Exit is called.
    /// </summary>
    public class Game : IDisposable
    {
        internal GraphicsDeviceManager graphicsDeviceManager;
        private GameServiceContainer services = new GameServiceContainer();
        private GameComponentCollection components;
        private ContentManager content;
        private GameTime frameTime = new GameTime(TimeSpan.FromTicks(166667));
        internal bool initialized;
        private bool exitRequested;

        public Game()
        {
            components = new GameComponentCollection(this);
            content = new ContentManager(services);
            XnaTrace.Frame = 0;
        }

        public GameServiceContainer Services { get { return services; } }
        public GameComponentCollection Components { get { return components; } }
        public ContentManager Content { get { return content; } }
        public bool ExitRequested { get { return exitRequested; } }

        public GraphicsDevice GraphicsDevice
        {
            get { return graphicsDeviceManager == null ? null : graphicsDeviceManager.GraphicsDevice; }
        }

        public void Run()
        {
            while (!exitRequested)
                RunOneFrame();
            UnloadContent();
            XnaTrace.Write("exit");
            XnaTrace.Flush();
        }

        /// <summary>
        /// One frame of Run, for drivers that step the game themselves. The first call creates the
        /// device and initializes the game.
        /// </summary>
        public void RunOneFrame()
        {
            if (!initialized)
            {
                initialized = true;
                if (graphicsDeviceManager != null)
                    graphicsDeviceManager.CreateDevice();
                Initialize();
            }
            XnaTrace.Frame++;
            Update(frameTime);
            if (!exitRequested)
                Draw(frameTime);
            XnaTrace.Flush();
        }

        public void Exit()
        {
            exitRequested = true;
        }

        protected virtual void Initialize()
        {
            foreach (GameComponent component in components)
                component.Initialize();
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Components update in the order they were added; XNA sorts them by UpdateOrder, which
        /// this stub does not have.
        /// </summary>
        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in components)
                if (component.Enabled)
                    component.Update(gameTime);
        }

        /// <summary>
        /// Likewise drawn in insertion order, where XNA sorts by DrawOrder.
        /// </summary>
        protected virtual void Draw(GameTime gameTime)
        {
            foreach (GameComponent component in components)
            {
                DrawableGameComponent drawable = component as DrawableGameComponent;
                if (drawable != null && drawable.Visible)
                    drawable.Draw(gameTime);
            }
        }

        /// <summary>
        /// Only flushes the trace; XNA's Game also disposes its components that implement
        /// IDisposable.
        /// </summary>
        public void Dispose()
        {
            XnaTrace.Flush();
        }
    }
}
