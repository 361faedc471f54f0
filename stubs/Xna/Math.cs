// Stand-in for Microsoft XNA Framework 3.1: the math types, with XNA's arithmetic.
using System;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    /// <summary>
    /// Two floats; Normalize of a zero vector gives NaN components, as in XNA.
    /// </summary>
    public struct Vector2
    {
        public float X;
        public float Y;

        public static Vector2 Zero { get { return new Vector2(); } }

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        public void Normalize()
        {
            float inverse_length = 1f / Length();
            X *= inverse_length;
            Y *= inverse_length;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.X + b.X, a.Y + b.Y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.X - b.X, a.Y - b.Y); }
        public static Vector2 operator -(Vector2 a) { return new Vector2(-a.X, -a.Y); }
        public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator *(float s, Vector2 a) { return new Vector2(a.X * s, a.Y * s); }
        public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.X / s, a.Y / s); }
        public static bool operator ==(Vector2 a, Vector2 b) { return a.X == b.X && a.Y == b.Y; }
        public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Vector2 && this == (Vector2)obj; }
        /// <summary>
        /// Vector2 has no ToString override, so a vector prints as its type name, where XNA's
        /// prints its labelled X and Y.
        /// </summary>
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode(); }
    }

    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public static Rectangle Empty { get { return new Rectangle(); } }

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Point Location { get { return new Point(X, Y); } }
        public int Left { get { return X; } }
        public int Right { get { return X + Width; } }
        public int Top { get { return Y; } }
        public int Bottom { get { return Y + Height; } }

        public static bool operator ==(Rectangle a, Rectangle b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }
        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is Rectangle && this == (Rectangle)obj; }
        public override int GetHashCode() { return X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24); }
        /// <summary>
        /// XNA's Rectangle.ToString gives the labelled fields in braces. This one gives "x,y
        /// widthxheight", the form DrawRecord shows.
        /// </summary>
        public override string ToString() { return String.Format("{0},{1} {2}x{3}", X, Y, Width, Height); }
    }

    public class GameTime
    {
        private TimeSpan m_total;
        private TimeSpan m_elapsed;

        public GameTime(TimeSpan total_game_time, TimeSpan elapsed_game_time)
        {
            m_total = total_game_time;
            m_elapsed = elapsed_game_time;
        }

        public TimeSpan TotalGameTime { get { return m_total; } }
        public TimeSpan ElapsedGameTime { get { return m_elapsed; } }
    }
}
