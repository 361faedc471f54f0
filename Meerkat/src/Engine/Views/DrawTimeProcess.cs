/*
 * Draws one status line centered near the top of the screen on each tick. It shows the winner once
 * the game is over; otherwise it shows the remaining time. It shows "SUDDEN DEATH" when the time
 * is zero and the scores are tied, and "-" when TimeRemaining is TimeSpan.MaxValue. The text uses
 * the digital font in a fixed yellow and is drawn between the display's BeginDraw and EndDraw.
 */
using System;
using Meerkat.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Views
{
    internal class DrawTimeProcess
        : Process
    {
        Display m_display;
        Color m_color;        

        public DrawTimeProcess(Meerkat.Engine.Views.Display display)
        {
            m_display = display;

            m_color = new Color(0xDC, 0xDC, 0x00);
        }

        public override void Update()
        {
            SpriteFont font = Application.Instance.ResourceManager.DigitalFont;

            SpriteBatch batch = m_display.BeginDraw();

            // Compute string
            TimeSpan time_remaining = Engine.Instance.Logic.TimeRemaining;
            string str = "";

            if (Engine.Instance.Logic.GameState == Logic.GameState.GameOver)
            {
                // Only a strictly higher blue score shows the blue message; equal scores fall to
                // the red one.
                if (Engine.Instance.Logic.BlueTeam.Score > Engine.Instance.Logic.RedTeam.Score)
                {
                    str = "BLUE TEAM WINS";
                }
                else
                {
                    str = "RED TEAM WINS";
                }
            }
            else if (time_remaining != TimeSpan.MaxValue)
            {
                // Zero time with unequal scores skips this branch and, being under a minute, is
                // shown as "00.00".
                if (time_remaining == TimeSpan.Zero &&
                    Engine.Instance.Logic.RedTeam.Score == Engine.Instance.Logic.BlueTeam.Score)
                {
                    str = "SUDDEN DEATH";
                }
                else if (time_remaining.TotalMinutes >= 1)
                {
                    // Minutes and seconds are the TimeSpan components, e.g. 2 min 5 s gives
                    // "02:05".
                    str = String.Format("{0:D2}:{1:D2}", time_remaining.Minutes, time_remaining.Seconds);
                }
                else
                {
                    // Under a minute the display shows seconds and hundredths, e.g. 42.375 s gives
                    // "42.37".
                    str = String.Format("{0:D2}.{1:D2}", time_remaining.Seconds, time_remaining.Milliseconds / 10);
                }
            }
            else
            {
                str = "-";
            }

            // Position in center screen
            Vector2 size = font.MeasureString(str);
            // Centers the measured text on the point (640, 65).
            Vector2 pos = new Vector2(640 -  size.X / 2, 65 - size.Y / 2);

            // Draw time
            batch.DrawString(font, str, pos, m_color);

            m_display.EndDraw();
        }
    }
}
