/*
 * Shows the trial splash screen: it fades in, waits for a button press, then fades out and leaves
 * to the main menu, back to the state underneath, or out of the application. Initialize must run
 * before Update, because Update polls the controller it creates. Update polls input first, which
 * may fire OnButtonPressed and change the phase. It then moves m_alpha for the current phase, and
 * Draw renders every sprite with that alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Meerkat.Util;

namespace Meerkat.Menus
{
    class TrialSplashState : IState, IDisposable
    {
        enum Etat
        {
            FadeIn,
            Waiting,
            FadeOut
        };

        AnyController m_controller;

        float m_alpha;
        Etat m_etat;
        TimeSpan m_time_waiting_started;

        /// <summary>
        /// Created lazily on first access and then shared, so the phase and alpha carry over unless
        /// Initialize resets them.
        /// </summary>
        static TrialSplashState m_instance;
        public static TrialSplashState Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new TrialSplashState();
                }
                return m_instance;
            }
        }

        public bool Initialize()
        {
            // Each call makes a new controller and subscribes the handler, and the fade restarts
            // from fully transparent.
            m_controller = new AnyController();
            m_controller.ButtonPressed += new ButtonPressedHandler(OnButtonPressed);

            m_etat = Etat.FadeIn;
            m_alpha = 0;

            return true;
        }

        public void Dispose()
        {
        }

        public void Draw(GameTime game_time)
        {
            Application.Instance.GraphicsDevice.Clear(Color.White);

            SpriteBatch sprite_batch;

            // A sprite batch is created and disposed within each Draw call.
            sprite_batch = new SpriteBatch(Application.Instance.GraphicsDevice);

            sprite_batch.Begin();

            Sprite splash;

            splash = Application.Instance.ResourceManager.Sprites["trial_splash"];

            // Display the trial splash screen.
            splash.Draw(sprite_batch, Rectangle.Empty, m_alpha, false);

            Sprite buy_button;
            Rectangle buy_button_rect;

            // If marketplace purchase is possible
            if (Marketplace.CanAnyonePurchase())
            {
                // The button positions are fixed screen pixels. The buy button only appears while
                // some player can purchase.
                buy_button = Application.Instance.ResourceManager.Sprites["trial_splash_buy_button"];
                buy_button_rect = new Rectangle();

                // Buy button
                buy_button_rect.X = 555;
                buy_button_rect.Y = 625;

                buy_button.Draw(sprite_batch, buy_button_rect, m_alpha, false);
            }

            Sprite exit_button;
            Rectangle exit_button_rect;

            exit_button = Application.Instance.ResourceManager.Sprites["trial_splash_exit_button"];
            exit_button_rect = new Rectangle();

            // Exit button
            exit_button_rect.X = 175;
            exit_button_rect.Y = 625;

            // Display the 'exit' button.
            exit_button.Draw(sprite_batch, exit_button_rect, m_alpha, false);

            sprite_batch.End();
            sprite_batch.Dispose();
        }

        void OnButtonPressed(object sender, ButtonPressedArgs args)
        {
            // If the splash screen is not fading out.
            if (m_etat != Etat.FadeOut)
            {
                // Presses are ignored once fading out, so Back cannot restart the fade and Buy
                // cannot reopen the marketplace. Buy also checks that the pressing player can
                // purchase.
                if (args.Button == Meerkat.Util.Button.Back)
                {
                    m_etat = Etat.FadeOut;
                }
                else if (args.Button == Meerkat.Util.Button.Buy && Marketplace.CanPurchase(args.Player))
                {
                    // Open the marketplace.
                    Guide.ShowMarketplace(args.Player);
                }
            }
        }

        public void Update(GameTime game_time)
        {
            // Polling comes first so a press seen this frame changes the phase before the fade
            // step below.
            m_controller.Update();

            // Fade out once the game has been purchased.
            if (!Guide.IsTrialMode)
            {
                // Once the game is no longer a trial, fade-out is forced on every frame, cutting
                // short the fade-in or wait phase.
                m_etat = Etat.FadeOut;
            }

            switch (m_etat)
            {

                // FadeIn Behaviours.
                case Etat.FadeIn:

                    // If splash screen has fully faded in, then change state to waiting.
                    m_alpha += ((float)game_time.ElapsedGameTime.Milliseconds) / 500f;
                    // Alpha grows by elapsed milliseconds over 500, so a 16 ms frame adds 0.032
                    // and a full fade takes about 500 ms. Alpha is not clamped and can overshoot 1
                    // by up to one step. In the Waiting phase no case runs, so alpha holds until a
                    // press or a purchase.
                    if (m_alpha >= 1f)
                    {
                        m_etat = Etat.Waiting;
                        m_time_waiting_started = game_time.TotalGameTime;
                    }
                    break;

                // FadeOut Behaviours.
                case Etat.FadeOut:

                    // Same as fade in, but decreasing instead of increasing.
                    m_alpha -= ((float)game_time.ElapsedGameTime.Milliseconds) / 500f;
                    // A count of one means this splash is the only state. A trial then exits the
                    // application, and a purchase replaces the splash with the main menu. With
                    // more states, popping the splash returns to the game beneath it.
                    if (m_alpha <= 0f)
                    {
                        // If states count is 1, the application is at the start of its execution.
                        if (Application.Instance.States.Count == 1)
                        {
                            // If in trial mode.
                            if (Guide.IsTrialMode)
                            {
                                Application.Instance.Exit();
                            }
                            else
                            {
                                // Transition to the main menu.
                                Application.Instance.States.Pop();
                                Application.Instance.States.Push(MainMenu.Instance);
                            }
                        }
                        // Return to game else.
                        else
                        {
                            // Transition back to game.
                            Application.Instance.States.Pop();
                        }
                    }
                    break;
            }
        }
    }
}
