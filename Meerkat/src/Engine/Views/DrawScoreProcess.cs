/*
 * Draws the red and blue team scores on each Update call in the digital font, wrapping the two
 * strings in one Display BeginDraw and EndDraw pass.
 */
using Meerkat.Util;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Meerkat.Engine.Views
{
    internal class DrawScoreProcess
        : Process
    {
        Display m_display;
        Color m_color;

        public DrawScoreProcess(Meerkat.Engine.Views.Display display)
        {
            m_display = display;
            // The same colour as the time display, so the scores match it.
            m_color = new Color(0xDC, 0xDC, 0x00);
        }

        public override void Update()
        {
            SpriteFont font = Application.Instance.ResourceManager.DigitalFont;

            SpriteBatch batch = m_display.BeginDraw();

            // Only the height of Red's text is used, to centre it vertically on y = 65.
            Vector2 string_size = font.MeasureString(Engine.Instance.Logic.RedTeam.Score.ToString());
            // Red's score is left-aligned 340 pixels left of the centre, and Blue's is
            // right-aligned 340 pixels right of it.
            Vector2 position = new Vector2(640 - 340, 65 - string_size.Y / 2);
            batch.DrawString(font, Engine.Instance.Logic.RedTeam.Score.ToString(), position, m_color);

            string_size = font.MeasureString(Engine.Instance.Logic.BlueTeam.Score.ToString());
            // Subtracting the text width puts the right edge at x = 980, so a 40 pixel wide score
            // starts at 940.
            position = new Vector2(640 + 340 - string_size.X, 65 - string_size.Y / 2);
            batch.DrawString(font, Engine.Instance.Logic.BlueTeam.Score.ToString(), position, m_color);

            m_display.EndDraw();
        }
    }
}
