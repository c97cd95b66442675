// Stand-in for XNA Framework 3.1 (its Color, which XNA 3.1 keeps in Microsoft.Xna.Framework.Graphics; here in Microsoft.Xna.Framework, which every game file using Color also imports): not the real framework, written for this game's calls.
using System;
using System.Globalization;

namespace Microsoft.Xna.Framework
{
    /// <summary>A colour as four bytes: red, green, blue and alpha (255 = opaque).</summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        /// <summary>Components 0..255 (values outside are clamped); alpha 255.</summary>
        public Color(int r, int g, int b)
            : this(r, g, b, 255)
        {
        }

        /// <summary>Components 0..255 (values outside are clamped).</summary>
        public Color(int r, int g, int b, int a)
        {
            // Values outside 0..255 are clamped here. XNA 3.1 takes bytes in these constructors,
            // not ints, so such values never reach it.
            R = ClampByte(r);
            G = ClampByte(g);
            B = ClampByte(b);
            A = ClampByte(a);
        }

        /// <summary>Components 0..1 (values outside are clamped).</summary>
        public Color(float r, float g, float b, float a)
        {
            R = FromUnit(r);
            G = FromUnit(g);
            B = FromUnit(b);
            A = FromUnit(a);
        }

        public Color(Vector4 vector)
            : this(vector.X, vector.Y, vector.Z, vector.W)
        {
        }

        private static byte ClampByte(int value)
        {
            return (byte)(value < 0 ? 0 : value > 255 ? 255 : value);
        }

        private static byte FromUnit(float value)
        {
            if (float.IsNaN(value) || value <= 0f) return 0;
            if (value >= 1f) return 255;
            return (byte)Math.Round(value * 255f);
        }

        public Vector4 ToVector4()
        {
            return new Vector4(R / 255f, G / 255f, B / 255f, A / 255f);
        }

        // the named colours this game uses (standard XNA RGB values, opaque)
        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color CornflowerBlue { get { return new Color(100, 149, 237, 255); } }
        public static Color DarkKhaki { get { return new Color(189, 183, 107, 255); } }
        public static Color DarkViolet { get { return new Color(148, 0, 211, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }
        public static Color Khaki { get { return new Color(240, 230, 140, 255); } }
        public static Color Lime { get { return new Color(0, 255, 0, 255); } }
        public static Color Orange { get { return new Color(255, 165, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
        public static Color Yellow { get { return new Color(255, 255, 0, 255); } }

        public static bool operator ==(Color a, Color b) { return a.R == b.R && a.G == b.G && a.B == b.B && a.A == b.A; }
        public static bool operator !=(Color a, Color b) { return !(a == b); }

        public bool Equals(Color other) { return this == other; }
        public override bool Equals(object obj) { return obj is Color && this == (Color)obj; }
        public override int GetHashCode() { return HashCode.Combine(R, G, B, A); }

        public override string ToString()
        {
            return string.Format(CultureInfo.CurrentCulture, "{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }
    }
}
