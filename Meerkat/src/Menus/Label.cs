using Microsoft.Xna.Framework.Graphics;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents a static text line in a menu form
    /// </summary>
    public class Label : MenuItem
    {
        /// <summary>
        /// Labels default to the label font and are not focusable.
        /// </summary>
        public Label(string caption, Menu menu)
            : this(caption, Application.Instance.ResourceManager.MenuLabelFont, Color.White, menu)
        {
        }

        public Label(string caption, SpriteFont font, Color color, Menu menu)
            : base(caption, menu)
        {
            m_focusable = false;
            m_font = font;
            m_color = color;
        }
    }
}
