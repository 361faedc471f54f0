using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Meerkat.Engine;
using Meerkat.Engine.Logic;
using Meerkat.Util;

namespace Meerkat.Engine.Views
{
    class PlayingProcess : Process
    {
        protected Display m_display;

        public PlayingProcess(Display display)
        {
            m_display = display;
        }

        protected void DrawAnimatedObject(SpriteBatch batch, Meerkat.Engine.Logic.Object obj, Vector2 position, Vector2 velocity)
        {
            // Update the running/standing state of an animated sprite.
            AnimatedSprite sprite;
            if (m_display.Sprites[obj.Id] is AnimatedSprite)
            {
                sprite = (AnimatedSprite)m_display.Sprites[obj.Id];

                // The 50 threshold is used in both directions, so a speed of exactly 50 leaves the
                // animation state unchanged.
                if (sprite.IsRunning && velocity.Length() < 50)
                {
                    sprite.IsRunning = false;
                }
                else if (!sprite.IsRunning && velocity.Length() > 50)
                {
                    sprite.IsRunning = true;
                }
            }

            bool flipped = false;

            // Check if an object is moving and should be flipped horizontally.
            if (obj.Type == ObjectType.Player)
            {
                // Red players are flipped when they move left and blue players when they move
                // right, so each team faces its own default direction. Any other object is flipped
                // when it moves left.
                if (Engine.Instance.Logic.RedTeam.Players.Contains(obj) && velocity.X < 0)
                {
                    flipped = true;
                }
                else if (Engine.Instance.Logic.BlueTeam.Players.Contains(obj) && velocity.X > 0)
                {
                    flipped = true;
                }
            }
            else
            {
                if (velocity.X < 0)
                {
                    flipped = true;
                }
            }

            m_display.Sprites[obj.Id].Draw(batch, new Rectangle((int)position.X, (int)position.Y, obj.Dimensions.Width, obj.Dimensions.Height), flipped);
        }

        protected void DrawItem(SpriteBatch batch, Meerkat.Engine.Logic.Object obj, Vector2 position)
        {
            Rectangle rect;
            rect = new Rectangle();

            rect.X = (int)position.X;
            rect.Y = (int)position.Y;
            rect.Width = obj.Dimensions.Width;
            rect.Height = obj.Dimensions.Height;

            // Draw background behind the item.
            m_display.ItemContainerSprite.Draw(batch, rect);

            Rectangle d;
            d = new Rectangle();

            // The item sprite is centred in the container sprite's own size, not in the object's
            // dimensions. The zero width and height passed to Draw are the same convention the
            // other callers use for the sprite's native size.
            d.X = (int)position.X + m_display.ItemContainerSprite.Width / 2 - m_display.Sprites[obj.Id].Width / 2;
            d.Y = (int)position.Y + m_display.ItemContainerSprite.Height / 2 - m_display.Sprites[obj.Id].Height / 2;
            d.Width = 0;
            d.Height = 0;

            // Draw the item sprite.
            m_display.Sprites[obj.Id].Draw(batch, d);
        }

        public override void Update()
        {
            SpriteBatch batch;

            batch = m_display.BeginDraw();

            // Draw the field in the middle of the screen.
            m_display.FieldSprite.Draw(batch, Rectangle.Empty);

            ILogic logic;

            logic = Engine.Instance.Logic;

            Vector2 position;

            // Loop through all sprites and draw them.
            foreach (Meerkat.Engine.Logic.Object obj in logic.Objects.Values)
            {
                if (m_display.Sprites.ContainsKey(obj.Id))
                {
                    position = m_display.TranslateFromLogic(obj.Dimensions.Location);

                    // Objects of other types that have a sprite are skipped.
                    if (obj.Type == ObjectType.Player || obj.Type == ObjectType.Ball)
                    {
                        DrawAnimatedObject(batch, obj, position, Engine.Instance.Logic.GetVelocity(obj.Id));
                    }
                    else if (obj.Type == ObjectType.Item)
                    {
                        DrawItem(batch, obj, position);
                    }
                }
            }

            m_display.EndDraw();
        }
    }

    class PostGoalProcess : PlayingProcess
    {
        private Dictionary<int, Vector2> m_origins;

        public PostGoalProcess(Display display)
            : base(display)
        {
            m_origins = new Dictionary<int, Vector2>();

            // Save the original locations of all sprites.
            foreach (Meerkat.Engine.Logic.Object obj in Engine.Instance.Logic.Objects.Values)
            {
                // A player with no sprite still gets an origin. Update only reads origins for
                // objects that have sprites.
                if (m_display.Sprites.ContainsKey(obj.Id) || obj.Type == ObjectType.Player)
                {
                    m_origins[obj.Id] = m_display.TranslateFromLogic(obj.Dimensions.Location);
                }
            }
        }

        public override void Update()
        {
            double t;          // transition time
            // t runs from 0 when standby starts to 1 when its 1250 ms are used up, e.g.
            // 625 ms remaining gives t = 0.5. Nothing clamps it, so a remaining time above 1250 ms
            // gives a negative t.
            t = (Constants.StandbyGoalTime - Engine.Instance.Logic.StandbyTimeRemaining.TotalMilliseconds)
                / Constants.StandbyGoalTime;

            SpriteBatch batch;

            batch = m_display.BeginDraw();

            // Draw the field in the middle of the screen
            m_display.FieldSprite.Draw(batch, Rectangle.Empty);

            Vector2 position;    // new position

            position = new Vector2();

            Vector2 delta;       // positional difference

            delta = new Vector2();

            Rectangle rect;      // position of ball

            rect = new Rectangle();

            // Update and draw each sprite.
            foreach (Meerkat.Engine.Logic.Object obj in Engine.Instance.Logic.Objects.Values)
            {
                if (m_display.Sprites.ContainsKey(obj.Id))
                {
                    // If this is a player.
                    if (obj.Type == ObjectType.Player)
                    {
                        // Move players slowly to their starting positions.
                        position = m_display.TranslateFromLogic(obj.Dimensions.Location);

                        // Players are drawn on a straight line from the location saved when this
                        // process was created to their current logic location, where the logic has
                        // already placed them at their starting positions.
                        delta = position - m_origins[obj.Id];

                        position.X = (float)(m_origins[obj.Id].X + delta.X * t);
                        position.Y = (float)(m_origins[obj.Id].Y + delta.Y * t);

                        // Make the players of the team that scored bounce.
                        if (Engine.Instance.Logic.LastTeamToScore.Players.Contains(obj))
                        {
                            int m = 15;

                            double phase;

                            // phase of animation
                            phase = m - (t * m * 4) % (m * 2);

                            // add an animation effect to the position
                            position.Y -= (int)(-(phase * phase) + (m * m));
                        }

                        // Draw the player at its new position.
                        DrawAnimatedObject(batch, obj, position, delta);
                    }
                    // If this is the ball.
                    else if (obj.Type == ObjectType.Ball)
                    {
                        // Do nothing. Draw the ball in the same position at all times.
                        position = m_display.TranslateFromLogic(obj.Dimensions.Location);

                        // Only X and Y are set; width and height stay zero, so the ball is drawn
                        // at its native sprite size.
                        rect.X = (int)position.X;
                        rect.Y = (int)position.Y;

                        m_display.Sprites[obj.Id].Draw(batch, rect);
                    }
                }
            }

            m_display.EndDraw();
        }
    }

    class FlashItemProcess : Process
    {
        private const int SWITCH_TICK_COUNT = 250;
        private const int DURATION = 1500;

        private Display m_display;
        private int m_id;
        private int m_tick_count;
        private int m_first_tick_count;

        private Sprite m_item_sprite;
        private bool m_visible;

        public FlashItemProcess(Display display, int id, Sprite item_sprite)
        {
            m_display = display;
            m_id = id;
            m_item_sprite = item_sprite;

            m_visible = true;
            m_tick_count = System.Environment.TickCount;
            m_first_tick_count = System.Environment.TickCount;

            // Scoring a goal also ends the flash early. The handler unsubscribes so the logic
            // keeps no reference to this process.
            Engine.Instance.Logic.Goal += OnGoal;
        }

        public override void Update()
        {
            // Switch visibility every time SWITCH_TICK_COUNT milliseconds pass.
            if ((System.Environment.TickCount - m_tick_count) >= SWITCH_TICK_COUNT)
            {
                m_visible = !m_visible;

                m_tick_count = System.Environment.TickCount;
            }

            // If more than DURATION milliseconds have passed, remove this process.
            if ((System.Environment.TickCount - m_first_tick_count) >= DURATION)
            {
                // The process removes itself once 1500 ms have passed, but it still draws this one
                // last frame if it is visible.
                Engine.Instance.Logic.Goal -= OnGoal;
                ProcessManager.Remove(this);
            }

            if (m_visible)
            {
                Draw();
            }
        }

        /// <summary>
        /// Draw item icon above player.
        /// </summary>
        private void Draw()
        {
            SpriteBatch batch;

            batch = m_display.BeginDraw();

            // Get item position.
            Vector2 pos;
            // m_id must still be present in Logic.Objects for as long as the process lives.
            pos = m_display.TranslateFromLogic(Engine.Instance.Logic.Objects[m_id].Dimensions.Location);

            // Position it above the player.
            pos.Y -= (m_item_sprite.Height + 5);

            // Position it so it is centered.
            pos.X += (Engine.Instance.Logic.Objects[m_id].Dimensions.Width / 2) - (m_item_sprite.Width / 2);

            Rectangle pos_rect;
            pos_rect = new Rectangle((int)pos.X, (int)pos.Y, 0, 0);

            // Draw it.
            m_item_sprite.Draw(batch, pos_rect);

            m_display.EndDraw();
        }

        private void OnGoal(object sender, GoalArgs args)
        {
            Engine.Instance.Logic.Goal -= OnGoal;

            ProcessManager.Remove(this);
        }
    }
}
