/*
 * The team selection screen, a singleton state in which each of four gamepads moves between Red,
 * the center (None) and Blue. Accept locks a choice and Back cancels it or leaves. Initialize
 * loads sprites and creates a Controller per PlayerIndex whose ButtonPressed events go to
 * OnButtonPressed. Update calls Update only on connected controllers and marks the rest
 * Disconnected. When every player standing on a side is ready and both sides have a ready player,
 * CheckForAllReady puts the teams into the engine settings and swaps this state for the engine on
 * the state stack.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Meerkat.Util;
using Meerkat.Engine;

namespace Meerkat.Menus
{
    internal class PickSides : Meerkat.IState
    {
        /// <summary>
        /// Order matters: Left and Right step the numeric value by one, moving Red(1) to None(2) to
        /// Blue(3). Left from Red is refused, so stepping never reaches Disconnected(0).
        /// </summary>
        private enum Side
        {
            Disconnected,
            Red,
            None,
            Blue
        }

        private class PlayerState
        {
            /// <summary>
            /// Players start in the center column; only Update assigns Disconnected.
            /// </summary>
            public Side Side = Side.None;
            public Controller Controller;
            public bool Ready;
        }

        Sprite m_background;
        Sprite m_red_shirt;
        Sprite m_blue_shirt;
        Sprite m_controller;
        Sprite m_controller_ready;
        Sprite m_left_arrow;

        Dictionary<Microsoft.Xna.Framework.PlayerIndex, PlayerState> m_players;

        private static PickSides m_instance;
        /// <summary>
        /// Created on first access; Initialize must run before Update or Draw, since the sprites
        /// and players are set up there.
        /// </summary>
        public static PickSides Instance
        {
            get
            {
                if (m_instance == null)
                {
                    m_instance = new PickSides();
                }
                return m_instance;
            }
        }

        private PickSides()
        {
            m_players = new Dictionary<PlayerIndex, PlayerState>();
        }

        public bool Initialize()
        {
            m_background = Application.Instance.ResourceManager.Sprites["bg_menu"];
            m_red_shirt = Application.Instance.ResourceManager.Sprites["red_shirt"];
            m_blue_shirt = Application.Instance.ResourceManager.Sprites["blue_shirt"];
            m_controller = Application.Instance.ResourceManager.Sprites["controller"];
            m_controller_ready = Application.Instance.ResourceManager.Sprites["controller_ready"];
            m_left_arrow = Application.Instance.ResourceManager.Sprites["left_arrow"];

            // Rebuilding the entries makes each entry to this screen start with every player
            // centered, not ready, and given a new Controller.
            m_players.Clear();

            m_players[PlayerIndex.One] = new PlayerState();
            m_players[PlayerIndex.Two] = new PlayerState();
            m_players[PlayerIndex.Three] = new PlayerState();
            m_players[PlayerIndex.Four] = new PlayerState();

            // Only fields of the stored objects change here, not the dictionary itself, so
            // iterating its keys stays valid.
            foreach (PlayerIndex index in m_players.Keys)
            {
                m_players[index].Controller = new Meerkat.Util.Controller(index);
                m_players[index].Controller.ButtonPressed += new ButtonPressedHandler(OnButtonPressed);
            }

            return true;
        }

        public void Update(GameTime game_time)
        {
            // Update all controllers and detect disconnected controllers
            foreach (PlayerIndex index in m_players.Keys)
            {
                if (m_players[index].Controller.IsConnected)
                {
                    // A reconnected controller returns to the center; its Ready flag is left as it
                    // was.
                    if (m_players[index].Side == Side.Disconnected)
                    {
                        m_players[index].Side = Side.None;
                    }

                    m_players[index].Controller.Update();
                }
                else
                {
                    // A Disconnected player is ignored by CheckForAllReady and hidden by Draw.
                    m_players[index].Side = Side.Disconnected;
                }
            }
        }

        /// <summary>
        /// Starts the game once every player on a side is ready. Players in None or Disconnected do
        /// not block the start, e.g. One red and ready, Two blue and ready, Three centered gives
        /// red {One} and blue {Two}.
        /// </summary>
        private void CheckForAllReady()
        {
            List<PlayerIndex> red = new List<PlayerIndex>();
            List<PlayerIndex> blue = new List<PlayerIndex>();

            foreach (PlayerIndex index in m_players.Keys)
            {
                PlayerState state = m_players[index];

                if (!state.Ready)
                {
                    if (state.Side == Side.Blue || state.Side == Side.Red)
                    {
                        // One player on a side who is not yet ready stops the check; a later
                        // Accept runs it again.
                        return;
                    }
                }

                if (state.Ready)
                {
                    if (state.Side == Side.Red)
                    {
                        red.Add(index);
                    }
                    else if (state.Side == Side.Blue)
                    {
                        blue.Add(index);
                    }
                }
            }

            // At least one ready player is needed on each side; otherwise nothing changes.
            if (red.Count >= 1 && blue.Count >= 1)
            {
                // The settings are read into a local, their team arrays are replaced, and the
                // local is assigned back to the engine.
                Meerkat.Engine.GameSettings settings = Meerkat.Engine.Engine.Instance.GameSettings;
                settings.red_team = red.ToArray();
                settings.blue_team = blue.ToArray();
                Meerkat.Engine.Engine.Instance.GameSettings = settings;

                Meerkat.Engine.Engine.Instance.Initialize();
                // This screen is popped before the initialized engine is pushed in its place.
                Application.Instance.States.Pop();
                Application.Instance.States.Push(Meerkat.Engine.Engine.Instance);
            }
        }

        private void OnButtonPressed(object sender, ButtonPressedArgs args)
        {
            PlayerState player = m_players[args.Player];

            switch (args.Button)
            {
                case Meerkat.Util.Button.Left:
                    // Left works only from None (to Red) or Blue (to None) while not ready; the
                    // cast does the step, e.g. Blue(3) - 1 = None(2).
                    if (!player.Ready && (player.Side == Side.None || player.Side == Side.Blue))
                    {
                        player.Side = (Side)((int)player.Side - 1);
                        Application.Instance.ResourceManager.SoundBank.PlayCue("slider");
                    }
                    break;

                case Meerkat.Util.Button.Right:
                    // Mirrors Left: Red(1) + 1 = None(2) and None(2) + 1 = Blue(3).
                    if (!player.Ready && (player.Side == Side.None || player.Side == Side.Red))
                    {
                        player.Side = (Side)((int)player.Side + 1);
                        Application.Instance.ResourceManager.SoundBank.PlayCue("slider");
                    }
                    break;

                case Meerkat.Util.Button.Accept:
                    // Accept only counts on a side and only once; each new ready player triggers
                    // the start check.
                    if ((player.Side == Side.Red || player.Side == Side.Blue) && !player.Ready)
                    {
                        player.Ready = true;
                        Application.Instance.ResourceManager.SoundBank.PlayCue("click");

                        CheckForAllReady();
                    }
                    break;

                case Meerkat.Util.Button.Back:
                    Application.Instance.ResourceManager.SoundBank.PlayCue("back");
                    // The cue plays in both cases: the first Back cancels Ready, and a Back while
                    // not ready leaves this screen.
                    if (player.Ready)
                    {
                        player.Ready = false;
                    }
                    else
                    {
                        Application.Instance.States.Pop();
                    }
                    break;
            }
        }

        public void Draw(GameTime game_time)
        {
            // A new SpriteBatch is created on every frame and disposed at its end.
            SpriteBatch batch = new SpriteBatch(Application.Instance.GraphicsDevice);
            batch.Begin();

            // Draw background
            m_background.Draw(batch, Rectangle.Empty);

            // Compute origins of red and blue shirts
            int width = 640;
            // The screen is treated as two 640-wide halves: red is centered at 320, blue at 960,
            // and unassigned controllers at 640.
            int center_x = width / 2;
            int center_y = 320;
            int offset_y = 50;
            m_red_shirt.Draw(batch, new Rectangle(center_x - m_red_shirt.Width / 2,
                                                  center_y - m_red_shirt.Height / 2 + offset_y,
                                                  0, 0), 0.6f, false);
            m_blue_shirt.Draw(batch, new Rectangle(width + center_x - m_red_shirt.Width / 2,
                                                   center_y - m_red_shirt.Height / 2 + offset_y,
                                                   0, 0), 0.6f, false);

            int margin = 30;
            int sprite_x = 10;

            // Compute origin of first controller
            int y = center_y - (int)(margin * 1.5f) - m_controller.Height * 2 + offset_y;
            // Four icons with three 30-pixel gaps span 4H + 90, so starting here centers that
            // stack on y = 370 (center_y + offset_y).
            Rectangle r = new Rectangle(width - m_controller.Width / 2, y, 0, 0);

            // Draw controller icon and arrows
            foreach (PlayerIndex index in m_players.Keys)
            {
                // Disconnected players are skipped without advancing r.Y, so the icons that remain
                // close up.
                if (m_players[index].Side != Side.Disconnected)
                {
                    // Only X depends on the side; Y is the running row, so rows follow PlayerIndex
                    // order among the players shown.
                    switch (m_players[index].Side)
                    {
                        case Side.None:
                            r.X = width - m_controller.Width / 2;
                            break;

                        case Side.Red:
                            r.X = center_x - m_controller.Width / 2;
                            break;

                        case Side.Blue:
                            r.X = width + center_x - m_controller.Width / 2;
                            break;

                        default:
                            break;
                    }

                    // Draw arrows
                    if (m_players[index].Side == Side.Blue ||
                        m_players[index].Side == Side.None)
                    {
                        // A left arrow is shown while a leftward move exists (None or Blue),
                        // placed 10 pixels left of the icon and centered on it vertically.
                        Rectangle arrow_r = new Rectangle();
                        arrow_r.X = r.X - sprite_x - m_left_arrow.Width;
                        arrow_r.Y = r.Y + m_controller.Height / 2 - m_left_arrow.Height / 2;
                        m_left_arrow.Draw(batch, arrow_r);
                    }
                    if (m_players[index].Side == Side.Red ||
                        m_players[index].Side == Side.None)
                    {
                        Rectangle arrow_r = new Rectangle();
                        arrow_r.X = r.X + m_controller.Width + sprite_x;
                        arrow_r.Y = r.Y + m_controller.Height / 2 - m_left_arrow.Height / 2;
                        // The right arrow reuses left_arrow with the extra true argument, the same
                        // call Slider makes for its right arrow.
                        m_left_arrow.Draw(batch, arrow_r, true);
                    }

                    if (m_players[index].Ready)
                    {
                        m_controller_ready.Draw(batch, r);
                    }
                    else
                    {
                        m_controller.Draw(batch, r);
                    }

                    // Moves down one icon height plus the 30-pixel margin for the next player
                    // shown.
                    r.Y = r.Y + m_controller.Height + margin;
                }
            }

            batch.End();
            batch.Dispose();
        }

        public void Dispose()
        {
        }
    }
}
