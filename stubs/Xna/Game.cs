// Stand-in for Microsoft XNA Framework 3.1: the game loop, run in fixed frames of 1/60 s.
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Run() plays the game from the terminal (see Terminal); RunOneFrame() runs one frame, so
    /// that a test drives the game frame by frame.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// 1/60 s, as close as TimeSpan ticks get, like XNA's fixed step.
        /// </summary>
        private static readonly TimeSpan s_frame_time = TimeSpan.FromTicks(166667);

        private GameComponentCollection m_components = new GameComponentCollection();
        private ContentManager m_content = new ContentManager();
        internal GraphicsDeviceManager m_graphics_manager;
        private TimeSpan m_total_game_time;
        private bool m_initialized;

        /// <summary>
        /// Set by Exit(); Run() stops after the frame in which it was set.
        /// </summary>
        internal bool ExitRequested { get; set; }

        public GameComponentCollection Components { get { return m_components; } }
        public ContentManager Content { get { return m_content; } }
        public GraphicsDevice GraphicsDevice { get { return m_graphics_manager.GraphicsDevice; } }
        /// <summary>
        /// This is always true here. In XNA it is false while the game window lacks focus.
        /// </summary>
        public bool IsActive { get { return true; } }

        public void Run()
        {
            Terminal terminal = new Terminal();
            Stopwatch clock = Stopwatch.StartNew();
            long frames = 0;

            while (!ExitRequested)
            {
                terminal.BeforeFrame();
                RunOneFrame();

                ++frames;
                // When a frame runs late, this loop only skips the sleep. XNA's fixed-step loop
                // instead runs extra Updates to catch up and marks the GameTime as running slowly.
                TimeSpan ahead = TimeSpan.FromTicks(s_frame_time.Ticks * frames) - clock.Elapsed;
                if (ahead > TimeSpan.Zero)
                    Thread.Sleep(ahead);
            }

            UnloadContent();
        }

        public void RunOneFrame()
        {
            if (!m_initialized)
            {
                m_graphics_manager.CreateDevice();
                Initialize();
                m_initialized = true;
            }

            SpriteBatch.Drawn.Clear();
            m_total_game_time += s_frame_time;
            GameTime game_time = new GameTime(m_total_game_time, s_frame_time);

            Update(game_time);
            Draw(game_time);
        }

        public void Exit()
        {
            ExitRequested = true;
        }

        protected virtual void Initialize()
        {
            // Components added after this point are never initialized here, whereas XNA
            // initializes a component added to a running game.
            foreach (GameComponent component in m_components)
                component.Initialize();

            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime game_time)
        {
            foreach (GameComponent component in m_components)
                component.Update(game_time);
        }

        protected virtual void Draw(GameTime game_time)
        {
        }
    }

    public class GraphicsDeviceManager
    {
        private GraphicsDevice m_device;

        public GraphicsDeviceManager(Game game)
        {
            game.m_graphics_manager = this;
        }

        public int PreferredBackBufferWidth { get; set; }
        public int PreferredBackBufferHeight { get; set; }
        public bool IsFullScreen { get; set; }
        public GraphicsDevice GraphicsDevice { get { return m_device; } }

        internal void CreateDevice()
        {
            m_device = new GraphicsDevice(PreferredBackBufferWidth, PreferredBackBufferHeight);
        }
    }

    public class GameComponent
    {
        public GameComponent(Game game)
        {
        }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime game_time)
        {
        }
    }

    public class GameComponentCollection : Collection<GameComponent>
    {
    }
}
