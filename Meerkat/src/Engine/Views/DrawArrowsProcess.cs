/*
 * Draws a player-specific arrow sprite above each local player whose team has more than one
 * member. The constructor builds a sprite copy and a timestamp per PlayerIndex. Update, run each
 * tick by the process manager, handles only the indices that received a sprite. The timestamp
 * restarts whenever the stick is off-center, so an arrow appears only after the controller has
 * stayed still for DELAY milliseconds, while the game is Playing and the controller is connected.
 * All drawing happens between the display's BeginDraw and EndDraw.
 */
using System;
using System.Collections.Generic;
using Meerkat.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Views
{
    /// <summary>
    /// Draws arrows above a player, based on the player's controller.
    /// While the player moves, the arrows are hidden.
    /// After DELAY ms without moving, the arrows are displayed again.
    /// </summary>
    class DrawArrowsProcess
        : Process
    {
        const int DELAY = 1000;

        /// <summary>
        /// Holds only the players who get an arrow, so its keys decide which players Update
        /// handles.
        /// </summary>
        Dictionary<Microsoft.Xna.Framework.PlayerIndex, Sprite> m_sprites;

        /// <summary>
        /// Holds the Environment.TickCount of each player's last stick movement, with the same keys
        /// as m_sprites.
        /// </summary>
        Dictionary<Microsoft.Xna.Framework.PlayerIndex, int> m_tick_counts;

        Display m_display;
        Input m_input;

        public DrawArrowsProcess(Display display, Input input)
        {
            
            m_display = display;
            m_input = input;

            m_sprites = new Dictionary<PlayerIndex, Sprite>();
            m_tick_counts = new Dictionary<PlayerIndex, int>();

            foreach (PlayerIndex index in m_input.Players.Keys)
            {
                Logic.Object player = Engine.Instance.Logic.Objects[m_input.Players[index]];

                Logic.Team team;
                // Any player not found in the red team's list is treated as blue.
                if (Engine.Instance.Logic.RedTeam.Players.Contains(player))
                {
                    team = Engine.Instance.Logic.RedTeam;
                }
                else
                {
                    team = Engine.Instance.Logic.BlueTeam;
                }

                // Players alone on their team get no sprite and no timestamp, so Update's loop
                // over m_sprites never reaches them.
                if (team.Players.Count != 1)
                {
                    switch (index)
                    {
                        case PlayerIndex.One:
                            m_sprites[index] = Application.Instance.ResourceManager.Sprites["arrow_1"].GetCopy();
                            break;
                        case PlayerIndex.Two:
                            m_sprites[index] = Application.Instance.ResourceManager.Sprites["arrow_2"].GetCopy();
                            break;
                        case PlayerIndex.Three:
                            m_sprites[index] = Application.Instance.ResourceManager.Sprites["arrow_3"].GetCopy();
                            break;
                        case PlayerIndex.Four:
                            m_sprites[index] = Application.Instance.ResourceManager.Sprites["arrow_4"].GetCopy();
                            break;
                    }
                    // Starting the timer here means the first arrows appear DELAY ms after this
                    // process is built.
                    m_tick_counts[index] = Environment.TickCount;
                }
            }
        }

        private void Draw(SpriteBatch batch, PlayerIndex index)
        {
            int player_id = m_input.Players[index];
            int width = 48, height = 48;

            Vector2 position = m_display.TranslateFromLogic(Engine.Instance.Logic.Objects[player_id].Dimensions.Location);
            // Puts the bottom of the 48-pixel arrow 5 pixels above the translated location, e.g. a
            // location at Y=300 gives a top edge at 247.
            position.Y -= height + 5;
            // Centers the arrow on the object, e.g. a width of 32 adds 16 - 24 = -8 to X.
            position.X += Engine.Instance.Logic.Objects[player_id].Dimensions.Width / 2 - width / 2;

            Rectangle r = new Rectangle((int)position.X, (int)position.Y, width, height);
            m_sprites[index].Draw(batch, r, 0.75f, false);
        }
        
        public override void  Update()
        {
            SpriteBatch batch = m_display.BeginDraw();

            foreach (PlayerIndex index in m_sprites.Keys)
            {
                if (m_input.Controllers[index].IsConnected && Engine.Instance.Logic.GameState == Logic.GameState.Playing)
                {
                    // A zero stick position counts as standing still; any other value restarts the
                    // countdown in the else branch.
                    if (m_input.Controllers[index].GetPosition() == Vector2.Zero)
                    {
                        // The arrow stays hidden until at least DELAY ms have passed since the
                        // last recorded movement.
                        if (Environment.TickCount - m_tick_counts[index] >= DELAY)
                        {
                            Draw(batch, index);
                        }
                    }
                    else
                    {
                        m_tick_counts[index] = Environment.TickCount;
                    }
                }
            }

            m_display.EndDraw();
        }
    }
}
