/*
 * A skybox: a world matrix plus model and material indices.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct SKYBOX
    {
        public Matrix world;
        public int modelIndex;
        public int materialIndex;
    }
}
