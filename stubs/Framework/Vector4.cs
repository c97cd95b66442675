// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Vector4): not the real framework, written for this game's calls.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector4
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Vector4(float value)
        {
            X = value;
            Y = value;
            Z = value;
            W = value;
        }

        public static Vector4 One { get { return new Vector4(1f, 1f, 1f, 1f); } }
    }
}
