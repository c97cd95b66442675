/*
 * Placement of an in-game screen: position, scale and a world matrix.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct INGAME_SCREEN
    {
        public Vector3 position;
        public Vector3 scale;
        public Matrix world;
    }
}
