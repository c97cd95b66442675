/*
 * Ball-trail particle data: arrays of positions, scales, colors and point-sprite vertices, plus
 * particleToSpawn.
 */
using Microsoft.Xna.Framework;

namespace XNA_SIMPLE_ENGINE
{
    public struct BALL_TRAIL_EMITTER
    {
        public Vector3[] positions;
        public float[] scales;
        public Vector4[] colors;
        public GAME_MAP.VertexPointSprite[] vertices;
        public int particleToSpawn;
    }
}
