/*
 * Lays out, draws and navigates a vertical list of MenuItems with one focused index. Input arrives
 * through a single static controller shared by all menus. Its ButtonPressed event is routed to the
 * state on top of the application's state stack, and only a Menu there passes the press on to its
 * focused item. Dimensions are computed from item sizes and cached until a subclass resets them.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Meerkat.Util;

namespace Meerkat.Menus
{
    public abstract class Menu
    {
        protected MenuItem[] m_items;

        protected int m_focus;

        protected Rectangle m_dimensions;
        public Rectangle Dimensions { get { 
			// Rectangle.Empty marks the cache as unset; a subclass that swaps m_items has to
			// assign m_dimensions itself, as StatsMenu does, or the old size is kept.
			if (m_dimensions == Rectangle.Empty) {
				m_dimensions = CalculateDimensions(); 
			}
            return m_dimensions; 
        } }

        protected Alignment m_align;
        protected int m_offset_y;

        protected Texture2D m_white_pixel;
        protected SpriteBatch m_sprite_batch;

        protected static IMenuController s_controller;
        public static IMenuController Controller { get { return s_controller; } }

		public Menu() {
			m_offset_y = 0;
			m_white_pixel = new Texture2D(
                Application.Instance.GraphicsDevice,
                1, 1);
            m_white_pixel.SetData<Color>(new Color[] { Color.White });
            if (s_controller == null) {
                SetController(new AnyController());
            }
		}

        public void SetFocus(int index) {
            m_focus = index;
        }

		public void FocusFirst () {
			// If no item is both focusable and enabled, the focus is left as it was.
			for (int i = 0; i < m_items.Length; i++) {
				if (m_items [i].Focusable && m_items[i].Enabled) {
					SetFocus (i);
					break;
				}
			}
		}

        public void FocusNext() {
            int index = m_focus;
            // Steps forward with wrap-around until it reaches a focusable, enabled item; at least
            // one such item must exist or the loop does not end.
            do {
                if (index < m_items.Length - 1) {
                    index++;
                } else {
                    index = 0;
                }
            } while (!m_items[index].Focusable || !m_items[index].Enabled);
            SetFocus(index);
        }

        public void FocusPrevious() {
            int index = m_focus;
            do {
                if (index > 0) {
                    index--;
                } else {
                    index = m_items.Length - 1;
                }
            } while (!m_items[index].Focusable || !m_items[index].Enabled);
            SetFocus(index);
        }

        public static void SetController(IMenuController c) {
            s_controller = c;
            // Removing before adding keeps the static handler attached once, even when the same
            // controller is set again.
            s_controller.ButtonPressed -= OnButtonPressed;
            s_controller.ButtonPressed += OnButtonPressed;
        }

        protected virtual void ButtonPressed(ButtonPressedArgs args) {
            m_items[m_focus].ButtonPressed(args);
        }

        private static void OnButtonPressed(object sender, ButtonPressedArgs args) {
            IState s = Application.Instance.States.Peek();
            if (s is Menu) {
                Menu m = (Menu)s;
                m.ButtonPressed(args);
            }
        }

        public void Update() {
            s_controller.Update();
        }

        protected Rectangle CalculateDimensions() {
            int width = 0;
            int height = 0;

            foreach (MenuItem item in m_items) {
                Vector2 size = item.GetSize();
                if (size.X > width) width = (int)size.X;
                height += (int)size.Y;
            }

            int x = 0;
            // Left boxes start at x 100 and centered ones around x 640, and any other alignment
            // leaves x at 0. Example: items of 200x30 and 300x40 give a width of 300 and a height
            // of 70, so a centered box sits at x 490 and, with offset -1, at y 360 - 35 = 325.
            if (m_align == Alignment.Left) 
                x = 100;
            else if (m_align == Alignment.Center)
                x = 640 - width / 2;

            int y = m_offset_y;
            if (y == -1) {
                y = 360 - height / 2;
            }

            return new Rectangle(x, y, width, height);
        }

        public virtual void Draw() {
			if (m_sprite_batch == null) {
            	m_sprite_batch = new SpriteBatch(
                	Application.Instance.GraphicsDevice);
			}

            m_sprite_batch.Begin();
            // The box is padded by 50 pixels on each side, then a dark green panel is drawn 5
            // pixels inside it, leaving a black border: bounds (490, 325, 300, 70) give (440, 275,
            // 400, 170) and (445, 280, 390, 160).
            Rectangle background_dimensions = new Rectangle(Dimensions.X -
                50, Dimensions.Y - 50, Dimensions.Width + 100,
                Dimensions.Height + 100);
            m_sprite_batch.Draw(m_white_pixel, background_dimensions, 
                new Color(Color.Black, 0.8f));

            background_dimensions.X += 5;
            background_dimensions.Y += 5;
            background_dimensions.Width -= 10;
            background_dimensions.Height -= 10;

            m_sprite_batch.Draw(m_white_pixel, background_dimensions, 
                new Color(Color.DarkGreen, 0.8f));

            Vector2 pos = new Vector2();
            pos.Y = Dimensions.Y;
            // Items stack from the top down, each advanced by its own height; centered items are
            // placed by their width inside the box, and only the item at m_focus is drawn as
            // focused.
            for (int i = 0; i < m_items.Length; ++i) {
                Vector2 size = m_items[i].GetSize();
                if (m_items[i].TextAlignment == Alignment.Center)
                    pos.X = Dimensions.X + Dimensions.Width / 2 - size.X / 2;
                else 
                    pos.X = Dimensions.X;
                    
                m_items[i].Draw(m_sprite_batch, pos, (i == m_focus));
                pos.Y += size.Y;
            }
            m_sprite_batch.End();
        }
    }
}
