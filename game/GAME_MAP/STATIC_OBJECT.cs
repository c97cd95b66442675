/*
 * Describes one object placed in the map: the indices of its model and material, its placement,
 * its collision and shadow flags, its world box and the lights that touch it. The constructor sets
 * defaults and builds the world matrix, and BuildWorldMatrix must be called again after any change
 * of position, scale or rotation. worldBox is not derived from the world matrix here and keeps the
 * 2-unit default cube until something else assigns it.
 */
using Microsoft.Xna.Framework;

namespace GAME_MAP
{
    public class STATIC_OBJECT
    {
        public int modelIndex;
        public int materialIndex;

        public Vector3 position;
        public Vector3 scale;
        public float rotationX;
        public float rotationY;
        public float rotationZ;
        public Matrix world;

        public bool collidable;
        public bool castShadows;
        public float alpha;         //1 = opaque, less than 1 = drawn with the trasparent objects

        public BoundingBox worldBox;

        public int[] collidingLightIndices;
        public int collidingLightsCount;

        public STATIC_OBJECT()
        {
            position = Vector3.Zero;
            scale = new Vector3(1.0F);
            rotationX = MathHelper.ToRadians(0);
            rotationY = MathHelper.ToRadians(0);
            rotationZ = MathHelper.ToRadians(0);
            collidable = true;
            castShadows = true;
            alpha = 1.0F;
            worldBox = new BoundingBox(new Vector3(-1.0F, -1.0F, -1.0F), new Vector3(1.0F, 1.0F, 1.0F));
            // the array is sized for the maximum; only the first collidingLightsCount entries hold
            // light indices.
            collidingLightIndices = new int[MAP.maxCollidingLights];
            collidingLightsCount = 0;
            BuildWorldMatrix();
        }

        public void BuildWorldMatrix()
        {
            // XNA multiplies row vectors, so the vertex is scaled first, then rotated around X, Y
            // and Z in that order, and finally moved to position.
            world = Matrix.CreateScale(scale) *
                    Matrix.CreateRotationX(rotationX) *
                    Matrix.CreateRotationY(rotationY) *
                    Matrix.CreateRotationZ(rotationZ) *
                    Matrix.CreateTranslation(position);
        }
    }
}
