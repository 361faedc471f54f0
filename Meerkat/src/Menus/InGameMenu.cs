/*
 * Base for menus shown over a paused game. It captures the last rendered frame as a still and
 * draws it dimmed by a 40 percent black layer. Menu then draws the centered item box on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Meerkat.Util;

namespace Meerkat.Menus
{
    public abstract class InGameMenu : Menu, IState
    {
        private Texture2D m_background;
        private Rectangle m_full_screen = new Rectangle(0, 0, 1280, 720);

        public InGameMenu()
        {
            m_align = Alignment.Center;
            // An offset of -1 makes CalculateDimensions center the box vertically.
            m_offset_y = -1;
        }

        public void Dispose() {
        }

        public virtual bool Initialize() {
            // The batch and the still's texture are made on the first start and reused after.
            if (m_sprite_batch == null)
                m_sprite_batch = new SpriteBatch(
                    Application.Instance.GraphicsDevice);
            FocusFirst();

            if (m_background == null)
                m_background = new Texture2D(Application.Instance.GraphicsDevice,
                    1280, 720);
            // The still is refreshed on every Initialize, so each time the menu opens it shows the
            // latest frame; the array size must match the 1280 by 720 texture.
            Color[] pixel_data = new Color[1280 * 720];
            Application.Instance.LastFrame.GetData<Color>(pixel_data); 
            m_background.SetData<Color>(pixel_data);

            return true;
        }

        public virtual void Update(GameTime game_time) {
            Update();
        }

        public virtual void Draw(GameTime game_time) {
            m_sprite_batch.Begin();
            // Draw game screenshot
            m_sprite_batch.Draw(m_background, Vector2.Zero, Color.White);
            m_sprite_batch.Draw(m_white_pixel, m_full_screen, 
                    new Color(Color.Black, 0.4f));
            m_sprite_batch.End();

            base.Draw();
        }
    }
}
