/*
 * A glass object: a world matrix and the index of its model.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct GLASS
    {
        public Matrix world;
        public int modelIndex;
    }
}
