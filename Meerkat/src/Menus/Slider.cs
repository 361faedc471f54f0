/*
 * A menu row showing a caption, a left ticker, the label of the current value and a right ticker;
 * Left and Right step through a fixed list of keys. Labels match keys by index. The value column
 * is as wide as the widest label, so the right ticker stays in place as the value changes. Tickers
 * are drawn only while the row has focus and only where a further step exists in that direction.
 * The ticker size is read from the "left_arrow" sprite on first construction and kept in a static
 * field.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Meerkat.Util;

namespace Meerkat.Menus
{
    /// <summary>
    /// Represents a slider including multiple static elements in a menu form
    /// </summary>
    /// <typeparam name="K">type of the values displayed on the right side</typeparam>
    public class Slider<K> : MenuItem
    {
        /// <summary>
        /// A fixed 300-pixel caption column, so sliders drawn from the same X line up their values.
        /// </summary>
        private const int m_width_label = 300;
        /// <summary>
        /// A static field in a generic class, so each K has its own copy, filled by the first
        /// slider built for that K.
        /// </summary>
        private static Vector2 m_size_ticker = Vector2.Zero;

        private List<K> m_keys;
        private List<string> m_labels;
        private int m_current_index;
        private int m_width_caption;

        public K Value
        {
            get { return m_keys[m_current_index]; }
        }

        public Slider(string label, Menu menu, K[] keys, string[] labels, K default_value)
            : base(label, menu)
        {
            m_keys = new List<K>(keys);
            m_labels = new List<string>(labels);
            // default_value must be in keys; IndexOf would otherwise give -1, which Value,
            // GetRealSize and Draw would use as an index.
            m_current_index = m_keys.IndexOf(default_value);

            m_width_caption = 0;

            foreach (string caption in m_labels)
            {
                // Reading Font here also stores MenuFont in m_font, which Draw then uses directly.
                Vector2 size = Font.MeasureString(caption);
                if (m_width_caption < size.X)
                {
                    m_width_caption = (int)size.X;
                }
            }

            if (m_size_ticker == Vector2.Zero)
            {
                Sprite sprite = Application.Instance.ResourceManager.Sprites["left_arrow"];
                m_size_ticker = new Vector2(sprite.Width, sprite.Height);
            }

            // Replaces the base default of Center with Left alignment.
            m_text_alignment = Alignment.Left;
        }

        /// <summary>
        /// Width is 300 + ticker + widest label + ticker, e.g. 300 + 20 + 80 + 20 = 420. Height is
        /// the tallest of the caption, the ticker and the current value.
        /// </summary>
        protected override Vector2 GetRealSize()
        {
            Vector2 size = Vector2.Zero;
            Vector2 text_size = Font.MeasureString(m_label);

            // Size of label
            size.X = m_width_label;
            size.Y = text_size.Y;

            // Size of ticker
            size.X += m_size_ticker.X;
            if (size.Y < m_size_ticker.Y)
            {
                size.Y = m_size_ticker.Y;
            }

            // Size of caption
            Vector2 value_size = Font.MeasureString(m_labels[m_current_index]);

            size.X += m_width_caption;
            if (size.Y < value_size.Y)
            {
                size.Y = value_size.Y;
            }

            // Size of ticker
            size.X += m_size_ticker.X;

            return size;
        }

        public override void Draw(SpriteBatch batch, Vector2 position, bool has_focus)
        {
            Vector2 real_size = GetRealSize();
            Vector2 text_size = Font.MeasureString(m_label);
            Color color = GetColor(has_focus);

            float offset_x = position.X;

            // Draw label
            batch.DrawString(m_font, m_label, new Vector2(offset_x, position.Y + real_size.Y / 2 - text_size.Y / 2), color);
            offset_x += m_width_label;

            // Draw left arrow
            if (m_current_index > 0)
            {
                if (has_focus)
                {
                    Application.Instance.ResourceManager.Sprites["left_arrow"].Draw(batch, new Rectangle((int)offset_x, ((int)(position.Y + real_size.Y / 2 - m_size_ticker.Y / 2)), 0, 0));
                }
            }
            offset_x += m_size_ticker.X;

            // Draw value
            text_size = Font.MeasureString(m_labels[m_current_index]);
            batch.DrawString(m_font, m_labels[m_current_index], new Vector2(offset_x, position.Y + real_size.Y / 2 - text_size.Y / 2), color);
            offset_x += m_width_caption;

            // Draw right arrow
            if (m_current_index < m_keys.Count - 1)
            {
                if (has_focus)
                {
                    Application.Instance.ResourceManager.Sprites["left_arrow"].Draw(batch, new Rectangle((int)offset_x, ((int)(position.Y + real_size.Y / 2 - m_size_ticker.Y / 2)), 0, 0), true);
                }
            }
        }

        public override void ButtonPressed(ButtonPressedArgs args)
        {
            // The base handles Up and Down focus moves; Left and Right are handled below.
            base.ButtonPressed(args);

            switch (args.Button)
            {
                case Meerkat.Util.Button.Left:
                    if (m_current_index > 0)
                    {
                        --m_current_index;
                    }
                    // The cue plays even at either end of the list, where the index does not
                    // change.
                    Application.Instance.ResourceManager.SoundBank.PlayCue("slider");
                    break;

                case Meerkat.Util.Button.Right:
                    if (m_current_index < m_keys.Count - 1)
                    {
                        ++m_current_index;
                    }
                    Application.Instance.ResourceManager.SoundBank.PlayCue("slider");
                    break;
            }
        }
    }
}
