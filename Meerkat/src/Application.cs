/*
 * Runs the game loop as a single lazily created instance that owns a stack of IState screens. Each
 * frame, Update rebuilds the stack with the main menu and splash screen whenever it is empty, then
 * updates only the top state. Draw has the top state render into a fixed 1280x720 off-screen
 * target, which is then stretched over the whole back buffer. The resource manager, audio engine
 * and state stack are shared with the rest of the game through the Instance property, so states
 * can push or pop each other.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Meerkat.Util;
using Meerkat.Menus;

namespace Meerkat
{
    public class Application : Microsoft.Xna.Framework.Game
    {
        #region Fields

        /// <summary>
        /// Created in Initialize, so this and the other device-dependent fields stay null until the
        /// game has started.
        /// </summary>
        private AudioEngine m_audio_engine;
        private GraphicsDeviceManager m_graphics;
        private ResourceManager m_resource_manager;
        private Stack<IState> m_states;

        /// <summary>
        /// Every state draws into this 1280x720 target instead of the back buffer, so screen
        /// coordinates inside states do not depend on the real back buffer size.
        /// </summary>
        private RenderTarget2D m_render_target;
        private DepthStencilBuffer m_stencil;
        private Rectangle m_target_rectangle;

        private SpriteBatch m_sprite_batch;

        private Random m_random;

        private static Application m_instance;

        #endregion

        #region Properties

        /// <summary>
        /// Lazily creates the one Application. The constructor is private, so this is the only way
        /// to get one, and every state reaches shared resources through it.
        /// </summary>
        public static Application Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new Application();

                return m_instance;
            }
        }
        public AudioEngine AudioEngine
        {
            get { return m_audio_engine; }
        }

        public ResourceManager ResourceManager
        {
            get { return m_resource_manager; }
        }

        public Stack<IState> States
        {
            get { return m_states; }
        }

        /// <summary>
        /// Returns the render target's contents, which hold the last frame drawn by a state once
        /// Draw has run.
        /// </summary>
        public Texture2D LastFrame
        {
            get { return m_render_target.GetTexture(); }
        }

        public Random Random
        {
            get { return m_random; }
        }
        #endregion

        #region Constructor

        private Application()
        {
            m_random = new Random();

            m_graphics = new GraphicsDeviceManager(this);
            m_states = new Stack<IState>();

            // These are only preferences: the actual back buffer size is read back in Initialize
            // to build the final destination rectangle.
            m_graphics.PreferredBackBufferWidth = 1280;
            m_graphics.PreferredBackBufferHeight = 720;
            m_graphics.IsFullScreen = true;

            Content.RootDirectory = "Content";
        }
        
        #endregion
        
        #region Initialize

        protected override void Initialize()
        {
            m_render_target = new RenderTarget2D(GraphicsDevice, 1280, 720, 1,
                    GraphicsDevice.DisplayMode.Format);
            m_stencil = new DepthStencilBuffer(GraphicsDevice, 1280, 720,
                    GraphicsDevice.PresentationParameters.AutoDepthStencilFormat);
            // Covers the real back buffer so the 1280x720 image is scaled to fit it. For example,
            // a 1920x1080 back buffer gives a 1.5x stretch.
            m_target_rectangle = new Rectangle(0, 0,
                    GraphicsDevice.PresentationParameters.BackBufferWidth,
                    GraphicsDevice.PresentationParameters.BackBufferHeight);

            m_audio_engine = new AudioEngine("Content/Audio/meerkat.xgs");
            // Must exist before base.Initialize, because that call runs LoadContent, which loads
            // everything through this manager.
            m_resource_manager = new ResourceManager();
            m_sprite_batch = new SpriteBatch(GraphicsDevice);

            // Added before base.Initialize so it is initialized with the other components.
            // ExitGame relies on it when it reads Guide.IsTrialMode.
            Components.Add(new GamerServicesComponent(this));

            base.Initialize();
        }

        #endregion

        #region LoadContent

        protected override void LoadContent()
        {
            ResourceManager.LoadEverything();
        }

        #endregion

        #region UnloadContent

        protected override void UnloadContent()
        {
        }

        #endregion

        #region Update

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            // An empty stack is rebuilt with the main menu underneath and the splash screen on
            // top. The splash is shown first, and popping it reveals the menu. This also runs
            // again if every state is later popped.
            if (States.Count == 0)
            {
                MainMenu.Instance.Initialize();
                Instance.States.Push(MainMenu.Instance);

                SplashState.Instance.Initialize();
                States.Push(SplashState.Instance);
            }

            // Called every frame, even while the window is inactive, so XACT audio keeps being
            // processed.
            AudioEngine.Update();

            // Only the top state receives updates, and only while the game window is active.
            // Paused states underneath keep their state unchanged.
            if (IsActive && m_states.Count > 0)
                m_states.Peek().Update(gameTime);

            base.Update(gameTime);
        }

        #endregion

        #region Draw

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // The current depth buffer is saved and restored afterwards, because it matches the
            // back buffer rather than the 1280x720 render target.
            DepthStencilBuffer previous_stencil = GraphicsDevice.DepthStencilBuffer;
            GraphicsDevice.SetRenderTarget(0, m_render_target);
            GraphicsDevice.DepthStencilBuffer = m_stencil;

            if (m_states.Count > 0)
                m_states.Peek().Draw(gameTime);

            // Unbinding the target is required before its texture can be read in the sprite pass
            // below.
            GraphicsDevice.SetRenderTarget(0, (RenderTarget2D)null);
            GraphicsDevice.DepthStencilBuffer = previous_stencil;

            m_sprite_batch.Begin();
            m_sprite_batch.Draw(m_render_target.GetTexture(), m_target_rectangle, Color.White);
            m_sprite_batch.End();

            base.Draw(gameTime);
        }

        #endregion

        #region ExitGame

        public void ExitGame()
        {
            // In trial mode, a trial screen is pushed on top instead of exiting immediately.
            if (Guide.IsTrialMode)
            {
                TrialSplashState.Instance.Initialize();
                States.Push(TrialSplashState.Instance);
            }
            else
                Exit();
        }

        #endregion
    }
}
