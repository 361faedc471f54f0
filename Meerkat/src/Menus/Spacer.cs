using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents a empty space in a menu form
    /// </summary>
    public class Spacer : MenuItem
    {
        Vector2 m_size;

        /// <summary>
        /// Has a fixed size and draws nothing, because its caption is empty.
        /// </summary>
        public Spacer(int height, Menu menu)
            : base("", menu)
        {
            m_focusable = false;
            m_size = new Vector2(1, height);
        }

        public override Vector2 GetSize()
        {
            return m_size;
        }
    }
}
