/*
 * Shows a logo centered on a white screen that fades in, stays, then fades out before popping
 * itself off the application's state stack. Update drives a three-step state machine (FadeIn,
 * Waiting, FadeOut), and its alpha value is used by Draw. Pressing Accept or Start on any gamepad
 * jumps straight to the fade-out.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Meerkat.Util;

namespace Meerkat.Menus
{
    internal class SplashState : IState
    {
        #region Structures

        private enum Etat
        {
            FadeIn, Waiting, FadeOut
        };

        #endregion

        #region Fields

        private static SplashState m_instance;

        private AnyController m_controller;

        private float m_alpha;
        private Etat m_etat;
        private TimeSpan m_time_waiting_started;
        #endregion

        #region Instance

        public static SplashState Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new SplashState();

                return m_instance;
            }
        }

        #endregion

        #region Initialize

        /// <summary>
        /// Initialize must be called before each push, because it creates the controller and resets
        /// the fade. Without it, Update would call Update on a null controller.
        /// </summary>
        public bool Initialize()
        {
            m_controller = new AnyController();
            m_controller.ButtonPressed += new ButtonPressedHandler(OnButtonPressed);

            m_etat = Etat.FadeIn;
            m_alpha = 0.00f;

            return true;
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
        }

        #endregion

        #region Draw

        public void Draw(GameTime game_time)
        {
            Application.Instance.GraphicsDevice.Clear(Color.White);

            SpriteBatch sprite_batch = new SpriteBatch(Application.Instance.GraphicsDevice);
            sprite_batch.Begin();

            Rectangle dest = new Rectangle();

            Sprite logo = Application.Instance.ResourceManager.Sprites["logo"];
            dest.X = 640 - logo.Width / 2;
            dest.Y = 360 - logo.Height / 2;
            dest.Width = logo.Width;
            dest.Height = logo.Height;
            // The logo is drawn at its own size, centered on the 1280x720 target's midpoint (640,
            // 360).
            logo.Draw(sprite_batch, dest, m_alpha, false);

            sprite_batch.End();
            sprite_batch.Dispose();

        }

        #endregion
        #region Update

        public void Update(GameTime game_time)
        {
            m_controller.Update();

            switch (m_etat)
            {
                case Etat.FadeIn:
                    // Alpha rises by the frame's elapsed milliseconds divided by 1000, so a full
                    // fade-in takes about one second.
                    m_alpha += game_time.ElapsedGameTime.Milliseconds / 1000.00f;
                    if (m_alpha >= 1.00f)
                    {
                        m_etat = Etat.Waiting;
                        m_time_waiting_started = game_time.TotalGameTime;
                    }
                    break;

                case Etat.Waiting:
                    // Measures time from the moment FadeIn ended. After two more seconds, the
                    // fade-out starts.
                    TimeSpan delta = game_time.TotalGameTime - m_time_waiting_started;
                    if (delta.Seconds >= 2)
                    {
                        m_etat = Etat.FadeOut;
                    }
                    break;

                case Etat.FadeOut:
                    // The fade-out starts from whatever alpha the state had. A skip pressed at
                    // alpha 0.4 therefore fades out in about 0.4 s before the state pops.
                    m_alpha -= game_time.ElapsedGameTime.Milliseconds / 1000.00f;
                    if (m_alpha <= 0.00f)
                        Application.Instance.States.Pop();
                    break;
            }
        }
        #endregion

        #region États

        #region OnButtonPressed

        /// <summary>
        /// Setting FadeOut while already fading out changes nothing, so repeated presses are
        /// harmless.
        /// </summary>
        private void OnButtonPressed(object sender, ButtonPressedArgs args)
        {
            if (args.Button == Meerkat.Util.Button.Accept ||
                    args.Button == Meerkat.Util.Button.Start)
            {
                m_etat = Etat.FadeOut;
            }
        }

        #endregion

        #endregion
    }
}
