// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Rectangle): not the real framework, written for this game's calls.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    /// <summary>An integer rectangle: X, Y is the top-left corner.</summary>
    [Serializable]
    public struct Rectangle : IEquatable<Rectangle>
    {
        /// <summary>
        /// XNA's Rectangle also has Left, Right, Top, Bottom, Contains, Intersects, Offset and
        /// Inflate, and this stub has none of them.
        /// </summary>
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public static bool operator ==(Rectangle a, Rectangle b)
        {
            return a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        }

        public static bool operator !=(Rectangle a, Rectangle b) { return !(a == b); }

        public bool Equals(Rectangle other) { return this == other; }
        public override bool Equals(object obj) { return obj is Rectangle && this == (Rectangle)obj; }
        public override int GetHashCode() { return HashCode.Combine(X, Y, Width, Height); }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
        }
    }
}
