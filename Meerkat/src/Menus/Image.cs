/*
 * A non-focusable menu item that draws a sprite at the given position. Its size is the sprite's
 * dimensions, and it replaces the base class's text drawing.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Meerkat.Util;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents an image in a menu form
    /// </summary>
    public class Image : MenuItem
    {
        Sprite m_sprite;


        public Image(Sprite sprite, Menu menu)
            : base("", menu)
        {
            m_sprite = sprite;
            m_focusable = false;
        }

        public override Vector2 GetSize()
        {
            return new Vector2(m_sprite.Width, m_sprite.Height);
        }

        public override void Draw(SpriteBatch batch, Vector2 position, bool has_focus)
        {
            // Only the top-left corner is supplied to Sprite.Draw; width and height are left at
            // zero.
            m_sprite.Draw(batch, new Rectangle((int)position.X, (int)position.Y, 0, 0));
        }
    }
}
