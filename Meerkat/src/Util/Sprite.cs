/*
 * Draws a texture, or one horizontal frame of a sprite sheet, into a destination rectangle with
 * optional transparency and horizontal mirroring. A width or height of zero in the destination
 * means the natural size. Sprite draws the whole texture. AnimatedSprite treats the texture as
 * equal-width frames side by side and advances the frame inside Draw, based on the system tick
 * count, so it animates only while it is being drawn.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Meerkat.Util
{
    #region Sprite

    public class Sprite
    {
        #region Fields

        protected Texture2D m_texture;

        #endregion

        #region Constructor

        public Sprite(Texture2D texture)
        {
            m_texture = texture;
        }

        #endregion

        #region Width

        /// <summary>
        /// Virtual so AnimatedSprite can report a single frame's width instead of the full sheet's
        /// width.
        /// </summary>
        public virtual int Width
        {
            get { return m_texture.Width; }
        }
        #endregion

        #region Height

        public virtual int Height
        {
            get { return m_texture.Height; }
        }
        #endregion

        #region GetCopy

        /// <summary>
        /// A shallow copy: the texture is shared. An AnimatedSprite copy still gets its own frame
        /// counter and running flag.
        /// </summary>
        public Sprite GetCopy()
        {
            return (Sprite)this.MemberwiseClone();
        }

        #endregion

        #region Draw

        public virtual void Draw(SpriteBatch sprite_batch, Rectangle dest, float alpha, bool mirror)
        {
            Color color;

            // Any alpha other than exactly 1 builds a white tint with that alpha, which fades the
            // sprite.
            if (alpha == 1.0f)
                color = Color.White;
            else
                color = new Color(Color.White, alpha);

            // Zero size means natural size. So Rectangle.Empty draws the texture at full size at
            // (0, 0), while a zero-width rectangle at (100, 50) keeps that position.
            if (dest.Width == 0)
                dest.Width = m_texture.Width;
            if (dest.Height == 0)
                dest.Height = m_texture.Height;

            sprite_batch.Draw(m_texture, dest, null, color, 0, Vector2.Zero,
                    mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }

        public void Draw(SpriteBatch sprite_batch, Rectangle dest, bool mirror)
        {
            Draw(sprite_batch, dest, 1.0f, mirror);
        }

        public void Draw(SpriteBatch sprite_batch, Rectangle dest)
        {
            Draw(sprite_batch, dest, false);
        }

        #endregion
    }

    #endregion

    #region AnimatedSprite

    public class AnimatedSprite : Sprite
    {
        #region Fields

        private int m_frame_width;
        private int m_time_per_frame;

        private int m_current_frame;

        /// <summary>
        /// Environment.TickCount value in milliseconds from the last frame change, so timing
        /// follows wall-clock time rather than game time.
        /// </summary>
        private int m_last_frame_switch;

        private int m_frame_count;

        private bool m_is_running;
        #endregion

        #region Width

        public override int Width
        {
            get { return m_frame_width; }
        }

        #endregion

        #region IsRunning

        public bool IsRunning
        {
            get { return m_is_running; }
            // Stopping also rewinds to frame 0. Restarting therefore always begins from the first
            // frame.
            set
            {
                m_is_running = value;

                if (!m_is_running)
                    m_current_frame = 0;
            }
        }

        #endregion

        #region Constructor

        public AnimatedSprite(Texture2D texture, int frame_width, int time_per_frame)
            : base(texture)
        {
            m_frame_width = frame_width;
            m_time_per_frame = time_per_frame;

            m_current_frame = 0;

            // Assumes the frames are laid out side by side across the texture. For example, a 256
            // px sheet with 64 px frames gives 4 frames. Any leftover pixels are ignored, and a
            // frame width of 0 throws DivideByZeroException.
            m_frame_count = texture.Width / m_frame_width;

            m_last_frame_switch = Environment.TickCount;

            m_is_running = true;
        }

        #endregion

        #region UpdateFrame

        private void UpdateFrame()
        {
            // At most one frame is advanced per draw. If draws are slower than m_time_per_frame,
            // the animation falls behind rather than skipping frames.
            if (Environment.TickCount - m_last_frame_switch >= m_time_per_frame)
            {
                // After the last frame it wraps back to frame 0. With 4 frames, the sequence is 0,
                // 1, 2, 3, 0.
                if (m_current_frame == m_frame_count - 1)
                    m_current_frame = 0;
                else
                    ++m_current_frame;

                m_last_frame_switch = Environment.TickCount;
            }
        }

        #endregion

        #region Draw

        public override void Draw(SpriteBatch sprite_batch, Rectangle dest, float alpha, bool mirror)
        {
            Color color;

            if (alpha == 1.0f)
                color = Color.White;
            else
                color = new Color(Color.White, alpha);

            // The frame only advances while the sprite is both running and being drawn.
            if (m_is_running)
                UpdateFrame();

            Rectangle frame = new Rectangle();
            // The source rectangle selects frame n at x = n × frame width. For example, frame 2 of
            // 64 px frames starts at x = 128 and uses the full texture height.
            frame.X = m_frame_width * m_current_frame;
            frame.Y = 0;
            frame.Width = m_frame_width;
            frame.Height = m_texture.Height;

            if (dest.Width == 0)
                dest.Width = m_frame_width;
            if (dest.Height == 0)
                dest.Height = m_texture.Height;

            sprite_batch.Draw(m_texture, dest, frame, color, 0, Vector2.Zero,
                    mirror ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
        }

        #endregion
    }
    #endregion
}
