// Part of the stand-in for XNA 3.1: Color (in .Graphics, as in 3.1) with exact R, G, B, A bytes and
// non-premultiplied alpha. Only the members the game uses; not the rest of XNA's API.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public struct Color
    {
        private byte r;
        private byte g;
        private byte b;
        private byte a;

        internal Color(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(Vector3 vector)
            : this(ToByte(vector.X), ToByte(vector.Y), ToByte(vector.Z), 255)
        {
        }

        public Color(Color rgb, float alpha)
            : this(rgb.r, rgb.g, rgb.b, ToByte(alpha))
        {
        }

        private static byte ToByte(float value)
        {
            return (byte)Math.Round(Math.Min(Math.Max(value, 0f), 1f) * 255f);
        }

        public byte R { get { return r; } }
        public byte G { get { return g; } }
        public byte B { get { return b; } }
        public byte A { get { return a; } }

        public static Color Black { get { return new Color(0, 0, 0, 255); } }
        public static Color Blue { get { return new Color(0, 0, 255, 255); } }
        public static Color Gray { get { return new Color(128, 128, 128, 255); } }
        public static Color Green { get { return new Color(0, 128, 0, 255); } }
        public static Color Red { get { return new Color(255, 0, 0, 255); } }
        public static Color White { get { return new Color(255, 255, 255, 255); } }
    }
}
