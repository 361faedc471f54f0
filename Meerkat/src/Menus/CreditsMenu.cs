/*
 * Shows a scrolling credits screen over the menu background. Initialize measures every line with
 * one of two fonts and resets the scroll start. Update moves the text up at a fixed speed. Draw
 * renders only the lines that fit fully inside a band from y = 150 to y = 550. The screen pops
 * itself from the application's state stack once every line has scrolled past the top, or when
 * Back or Start is pressed on any gamepad.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Meerkat.Util;

namespace Meerkat.Menus
{
    internal class CreditsMenu : IState
    {
        #region Fonctions

        /// <summary>
        /// A leading underscore marks a section heading: it is drawn with the label font with the
        /// underscore removed. Empty strings still take one line slot and act as spacers.
        /// </summary>
        static string[] m_lines = new string[] {
            "_Project director",
            "Alex Martin",
            "", 
            "_Programming",
            "Alex Martin",
            "",
            "_Quality Control",
            "Alex Martin",
            "Sam Taylor",
            "",
            "_Music",
            "Example Beats - http://www.musician.example/",
            "",
            "_Sound effects",
            "http://www.soungle.com/",
            "http://www.soundjay.com/",
            "http://www.partnersinrhyme.com",
            "http://www.flashkit.com",
            "",
            "_Images",
            "http://www.openclipart.org",
            "http://charas-project.net",
            "http://clipart.artist.example",
            "http://opengameart.org",
            "http://www.flamingtext.com",
            "http://www.urbanfonts.com",
            "",
            "- Project Meerkat, Fall 2010 -" };

        #endregion

        #region ReadOnly fields

        /// <summary>
        /// The text moves HEIGHT pixels every ON_SCREEN_DURATION milliseconds, which is 400 px per
        /// 5000 ms, or 0.08 px per ms.
        /// </summary>
        private const float ON_SCREEN_DURATION = 5000f; // ms
        /// <summary>
        /// TOP and HEIGHT define the visible band, from y = 150 up to but not including y = 550.
        /// </summary>
        private const int TOP = 150;
        private const int HEIGHT = 400;
        private const int LINE_SPACING = 5;

        #endregion

        #region Non-ReadOnly fields

        private static CreditsMenu m_instance;

        private Sprite m_background;

        private AnyController m_controller;

        /// <summary>
        /// Y of the first line. Every other line is placed relative to it, so decreasing this one
        /// value scrolls the whole list.
        /// </summary>
        private float m_first_pos_y;
        /// <summary>
        /// The tallest measured line. Every line slot uses this height, so spacing is uniform
        /// whatever the font.
        /// </summary>
        private int m_line_height;
        private List<Vector2> m_line_sizes;

        #endregion

        #region Constructor, Instance

        public static CreditsMenu Instance
        {
            get
            {
                if (m_instance == null)
                    m_instance = new CreditsMenu();

                return m_instance;
            }
        }

        /// <summary>
        /// Reads the "bg_menu" sprite, so the first access to Instance must come after the resource
        /// manager has loaded its sprites.
        /// </summary>
        private CreditsMenu()
        {
            m_background = Application.Instance.ResourceManager.Sprites["bg_menu"].GetCopy();

            m_controller = new AnyController();
            m_controller.ButtonPressed += new ButtonPressedHandler(OnButtonPressed);

            m_line_sizes = new List<Vector2>();
        }

        #endregion

        #region Initialize

        public bool Initialize()
        {
            // Starting at 550 places the first line at the bottom edge of the band, so the text
            // scrolls in from below.
            m_first_pos_y = 550;
            m_line_height = 0;

            // Obtient la taille de chaque ligne ainsi que la hauteur maximale des lignes
            for (int i = 0; i < m_lines.Length; ++i)
            {
                // Each size is stored at the same index as its line, and Draw relies on that to
                // center line i.
                if (m_lines[i].StartsWith("_"))
                    m_line_sizes.Add(Application.Instance.ResourceManager.MenuLabelFont.
                        MeasureString(m_lines[i].Substring(1)));
                else
                    m_line_sizes.Add(Application.Instance.ResourceManager.MenuFont.
                        MeasureString(m_lines[i]));

                if (m_line_sizes[i].Y > m_line_height)
                    m_line_height = (int)m_line_sizes[i].Y;
            }

            return true;
        }

        #endregion

        #region Update

        public void Update(GameTime game_time)
        {
            // The per-frame step keeps its fraction: at about 16.7 ms per frame the text rises
            // 1.33 px, so the speed does not depend on the frame time.
            m_controller.Update();

            // On monte le texte
            m_first_pos_y -= (float)((game_time.ElapsedGameTime.TotalMilliseconds /
                ON_SCREEN_DURATION) * HEIGHT);
        }

        #endregion

        #region Draw

        public void Draw(GameTime game_time)
        {
            bool visibles_lines = false;

            SpriteBatch sprite_batch = new SpriteBatch(Application.Instance.GraphicsDevice);
            sprite_batch.Begin();

            // Rectangle.Empty has zero size, so Sprite.Draw uses the texture's own size at the
            // top-left corner.
            m_background.Draw(sprite_batch, Rectangle.Empty);

            for (int i = 0; i < m_lines.Length; ++i)
            {
                Vector2 pos = new Vector2();

                // Position Y de la ligne
                pos.Y = m_first_pos_y + (m_line_height + LINE_SPACING) * i;

                // Affiche seulement les lignes à l'écran
                // (reste calculé alors que ce n'est pas affiché,
                // pour permettre de traiter les lignes du génique)
                if (pos.Y >= TOP && pos.Y + m_line_height < TOP + HEIGHT)
                {
                    // Centers the line horizontally on the 1280-wide render target.
                    pos.X = 640 - m_line_sizes[i].X / 2;

                    if (m_lines[i].StartsWith("_"))
                        sprite_batch.DrawString(Application.Instance.ResourceManager.MenuLabelFont,
                            m_lines[i].Substring(1), pos, Color.Black);
                    else
                        sprite_batch.DrawString(Application.Instance.ResourceManager.MenuFont,
                            m_lines[i], pos, Color.Black);

                    visibles_lines = true;
                }
            }

            sprite_batch.End();
            sprite_batch.Dispose();

            // At the start no line fits yet, since 550 + height is not below 550, but
            // m_first_pos_y is still at least TOP, so the screen stays. It only pops once the
            // first line has passed the top and nothing is left inside the band.
            if (visibles_lines == false && m_first_pos_y < TOP)
                // On ne voit plus les lignes, on quitte
                Application.Instance.States.Pop();
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
        }

        #endregion

        #region Événements

        #region OnButtonPressed

        /// <summary>
        /// Leaves the credits immediately. Since Initialize resets the scroll position, the next
        /// showing starts over from the bottom.
        /// </summary>
        private void OnButtonPressed(object sender, ButtonPressedArgs args)
        {
            if (args.Button == Meerkat.Util.Button.Back || args.Button == Meerkat.Util.Button.Start)
                Application.Instance.States.Pop();
        }

        #endregion

        #endregion
    }
}
