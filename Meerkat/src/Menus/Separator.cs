/*
 * A non-focusable item that fills a 30-pixel-tall slot. It draws a 2-pixel white line across the
 * full menu width, centered vertically in that slot.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents a separator line in a menu form
    /// </summary>
    public class Separator : MenuItem
    {
        const int m_height = 30;
        const int m_line_height = 2;
        Texture2D m_white_pixel;

        public Separator(Menu menu)
            : base("", menu)
        {
            m_focusable = false;
            // Each separator makes its own 1x1 white texture, which Draw stretches to the line's
            // rectangle.
            m_white_pixel = new Texture2D(Application.Instance.GraphicsDevice, 1, 1);
            m_white_pixel.SetData<Color>(new Color[] { Color.White });
        }

        public override Vector2 GetSize()
        {
            // The reported width of 2 only affects layout; the drawn line uses the menu's width.
            return new Vector2(m_line_height, m_height);
        }

        public override void Draw(SpriteBatch batch, Vector2 position, bool has_focus)
        {
            int width = m_menu.Dimensions.Width;
            int x = m_menu.Dimensions.X;

            // X and width come from the menu and position.X is ignored; the line's top is
            // position.Y + 14.
            batch.Draw(m_white_pixel, new Rectangle(x, (int)(position.Y + m_height / 2 - m_line_height / 2), width, m_line_height), Color.White);
        }
    }
}
