/*
 * Base class for menu entries. It stores the caption, the owning Menu and the display flags. Up
 * and Down move focus through the Menu and play the "focus" cue. The default size is the measured
 * caption with its height scaled by InterLine, and the default Draw centers the text vertically in
 * that taller slot. Subclasses override GetSize, GetRealSize, Draw or ButtonPressed to change
 * layout and input; Button and Slider call the base ButtonPressed so navigation keeps working.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Meerkat.Util;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents an item in a menu form.
    /// </summary>
    public abstract class MenuItem
    {
        /// <summary>
        /// Scales text height into slot height in GetSize, e.g. a 20-pixel caption takes a 30-pixel
        /// slot.
        /// </summary>
        protected const float InterLine = 1.5f;
        protected string m_label;
        protected Menu m_menu;
        protected SpriteFont m_font = null;
        protected bool m_focusable;
        protected bool m_enabled;
        protected Color m_color;
        protected Alignment m_text_alignment;

        public bool Focusable
        {
            get { return m_focusable; }
        }

        public bool Enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        public Color Color
        {
            get { return m_color; }
            set { m_color = value; }
        }

        protected SpriteFont Font
        {
            get
            {
                // Falls back to MenuFont and caches it when no font was assigned; Label sets its
                // own font in its constructor instead.
                if (m_font == null)
                {
                    m_font = Application.Instance.ResourceManager.MenuFont;
                }

                return m_font;
            }
        }

        public Alignment TextAlignment
        {
            get { return m_text_alignment; }
            set { m_text_alignment = value; }
        }

        public MenuItem(string caption, Menu menu)
        {
            m_label = caption;
            m_menu = menu;
            m_enabled = true;
            m_focusable = true;
            m_color = Color.White;
            m_text_alignment = Alignment.Center;
        }

        public virtual void ButtonPressed(ButtonPressedArgs args)
        {
            switch (args.Button)
            {
                case Meerkat.Util.Button.Down:
                    m_menu.FocusNext();
                    Application.Instance.ResourceManager.SoundBank.PlayCue("focus");
                    break;

                case Meerkat.Util.Button.Up:
                    m_menu.FocusPrevious();
                    Application.Instance.ResourceManager.SoundBank.PlayCue("focus");
                    break;

                default:
                    break;
            }
        }

        public virtual void Draw(SpriteBatch batch, Vector2 position, bool has_focus, Color color)
        {
            // Moves the text down by half the extra slot space, e.g. a 30-pixel slot with 20-pixel
            // text shifts it by 5.
            position.Y += (GetSize().Y / 2 - GetRealSize().Y / 2);
            batch.DrawString(Font, m_label, position, color);
        }

        protected Color GetColor(bool has_focus)
        {
            // Disabled beats focus: a disabled item is gray even when focused, a focused enabled
            // item is yellow, and anything else uses m_color.
            Color color = m_color;
            if (!m_enabled)
            {
                color = Color.Gray;
            }
            else if (has_focus)
            {
                color = Color.Yellow;
            }
            return color;
        }

        public virtual void Draw(SpriteBatch batch, Vector2 position, bool has_focus)
        {
            // Because GetSize and GetRealSize are virtual, subclass overrides also change the
            // centering done by the four-argument Draw.
            Draw(batch, position, has_focus, GetColor(has_focus));
        }

        protected virtual Vector2 GetRealSize()
        {
            return Font.MeasureString(m_label);
        }

        public virtual Vector2 GetSize()
        {
            Vector2 size = GetRealSize();
            size.Y *= InterLine;
            return size;
        }
    }
}
