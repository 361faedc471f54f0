// Stand-in for Microsoft XNA Framework 3.1: a renderer that draws no pixels and records the draws.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color
    }

    public enum DepthFormat
    {
        Depth24Stencil8
    }

    public enum SpriteEffects
    {
        None,
        FlipHorizontally
    }

    public struct Color
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public Color(byte r, byte g, byte b)
            : this(r, g, b, 255)
        {
        }

        /// <summary>
        /// The colour's RGB with the alpha given from 0 to 1, as in XNA 3.1.
        /// </summary>
        public Color(Color rgb, float alpha)
            : this(rgb.R, rgb.G, rgb.B, (byte)(Math.Clamp(alpha, 0f, 1f) * 255))
        {
        }

        private Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public static Color White { get { return new Color(255, 255, 255); } }
        public static Color Black { get { return new Color(0, 0, 0); } }
        public static Color Gray { get { return new Color(128, 128, 128); } }
        public static Color Yellow { get { return new Color(255, 255, 0); } }
        public static Color DarkGreen { get { return new Color(0, 100, 0); } }
        public static Color DarkTurquoise { get { return new Color(0, 206, 209); } }

        public static bool operator ==(Color a, Color b)
        {
            return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A;
        }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return R | (G << 8) | (B << 16) | (A << 24); }

        /// <summary>
        /// XNA's Color.ToString gives the four channel values, labelled, in braces. This one gives
        /// a colour name or hex code and adds the alpha only when it is below 255.
        /// </summary>
        public override string ToString()
        {
            string[] names = { "White", "Black", "Gray", "Yellow", "DarkGreen", "DarkTurquoise" };
            Color[] colors = { White, Black, Gray, Yellow, DarkGreen, DarkTurquoise };
            int index = Array.IndexOf(colors, new Color(R, G, B));
            string name = index >= 0 ? names[index] : String.Format("#{0:X2}{1:X2}{2:X2}", R, G, B);
            return A == 255 ? name : String.Format("{0} alpha {1}", name, A);
        }
    }

    public class DisplayMode
    {
        public SurfaceFormat Format { get { return SurfaceFormat.Color; } }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth;
        public int BackBufferHeight;
        public DepthFormat AutoDepthStencilFormat { get { return DepthFormat.Depth24Stencil8; } }
    }

    public class GraphicsDevice
    {
        private PresentationParameters m_parameters = new PresentationParameters();
        private DisplayMode m_display_mode = new DisplayMode();

        internal GraphicsDevice(int back_buffer_width, int back_buffer_height)
        {
            m_parameters.BackBufferWidth = back_buffer_width;
            m_parameters.BackBufferHeight = back_buffer_height;
        }

        public DisplayMode DisplayMode { get { return m_display_mode; } }
        public PresentationParameters PresentationParameters { get { return m_parameters; } }
        public DepthStencilBuffer DepthStencilBuffer { get; set; }

        public void SetRenderTarget(int index, RenderTarget2D target)
        {
        }

        public void Clear(Color color)
        {
        }
    }

    public class DepthStencilBuffer
    {
        public DepthStencilBuffer(GraphicsDevice device, int width, int height, DepthFormat format)
        {
        }
    }

    /// <summary>
    /// Keeps its size and, once set, its pixels; a loaded texture also keeps its asset name.
    /// </summary>
    public class Texture2D
    {
        private int m_width;
        private int m_height;
        private Array m_data;

        public Texture2D(GraphicsDevice device, int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public int Width { get { return m_width; } }
        public int Height { get { return m_height; } }

        /// <summary>
        /// The asset name for a loaded texture, else null.
        /// </summary>
        public string Name { get; internal set; }

        public void SetData<T>(T[] data) where T : struct
        {
            CheckLength(data.Length);
            m_data = (T[])data.Clone();
        }

        public void GetData<T>(T[] data) where T : struct
        {
            CheckLength(data.Length);
            if (m_data != null)
                Array.Copy(m_data, data, data.Length);
            else
                Array.Clear(data);
        }

        private void CheckLength(int length)
        {
            if (length != m_width * m_height)
                throw new ArgumentException(String.Format(
                    "The array holds {0} elements; the texture has {1}.", length, m_width * m_height));
        }

        public override string ToString()
        {
            return Name ?? String.Format("{0}x{1}", m_width, m_height);
        }
    }

    public class RenderTarget2D
    {
        private Texture2D m_texture;

        public RenderTarget2D(GraphicsDevice device, int width, int height, int levels, SurfaceFormat format)
        {
            m_texture = new Texture2D(device, width, height);
        }

        public Texture2D GetTexture()
        {
            return m_texture;
        }
    }

    /// <summary>
    /// Glyphs are Size / 2 wide and lines Size * 4 / 3 high, Size being the font description's.
    /// </summary>
    public class SpriteFont
    {
        private float m_size;

        internal SpriteFont(float size)
        {
            m_size = size;
        }

        public Vector2 MeasureString(string text)
        {
            return new Vector2(text.Length * m_size / 2, (float)Math.Ceiling(m_size * 4 / 3));
        }
    }

    /// <summary>
    /// One draw of a frame: a texture (Texture set) or a string (Text set), where it went and its
    /// colour.
    /// </summary>
    public class DrawRecord
    {
        public string Texture;
        public string Text;
        public Rectangle Destination;
        public Color Color;

        public override string ToString()
        {
            if (Text != null)
                return String.Format("text \"{0}\" at {1},{2} {3}", Text, Destination.X, Destination.Y, Color);
            return String.Format("sprite {0} at {1} {2}", Texture, Destination, Color);
        }
    }

    public class SpriteBatch
    {
        /// <summary>
        /// Every draw since the frame began, in drawing order.
        /// </summary>
        internal static readonly List<DrawRecord> Drawn = new List<DrawRecord>();

        public SpriteBatch(GraphicsDevice device)
        {
        }

        /// <summary>
        /// Begin and End keep no state, so a Draw outside a Begin/End pair is recorded here, where
        /// XNA throws InvalidOperationException.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }

        public void Dispose()
        {
        }

        public void Draw(Texture2D texture, Rectangle destination, Color color)
        {
            Drawn.Add(new DrawRecord { Texture = texture.ToString(), Destination = destination, Color = color });
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            // The position is truncated to whole pixels in the record, while XNA draws at the
            // fractional position.
            Draw(texture, new Rectangle((int)position.X, (int)position.Y, texture.Width, texture.Height), color);
        }

        public void Draw(Texture2D texture, Rectangle destination, Rectangle? source, Color color,
            float rotation, Vector2 origin, SpriteEffects effects, float layer_depth)
        {
            // The source rectangle, rotation, origin, effects and depth are dropped, so a flipped
            // or clipped draw records the same as a plain one. XNA draws with all of them.
            Draw(texture, destination, color);
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color)
        {
            Vector2 size = font.MeasureString(text);
            Drawn.Add(new DrawRecord
            {
                Text = text,
                Destination = new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y),
                Color = color
            });
        }
    }
}
