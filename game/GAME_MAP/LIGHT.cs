using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GAME_MAP
{
    /// <summary>
    /// Value type: Initialize and BuildMatrices must run on the stored element, such as
    /// body.lights[i], for their results to persist.
    /// </summary>
    public struct LIGHT
    {
        /// <summary>
        /// Shared by both shadow targets and the depth buffer, which must be at least as large as
        /// the target it is used with.
        /// </summary>
        public const int shadowMapSize = 1024;
        public const float shadowNearPlane = 1.0F;
        public const float shadowFarPlane = 3000.0F;

        public Vector3 position;
        public bool directional;
        public Vector3 direction;
        public BoundingSphere collisionSphere;
        public Vector3 color;

        //shadow mapping
        public RenderTarget2D renderTarget;             //static shadows are rendered here once
        public RenderTarget2D dynamicRenderTarget;      //dynamic shadows are rendered here every frame
        public DepthStencilBuffer shadowStencilBuffer;  //depth buffer as big as the shadow maps
        public Texture2D staticShadowMap;
        public Texture2D dynamicShadowmap;

        public Matrix view;
        public Matrix projection;

        //create the shadow maps render targets and the light view and projection matrices
        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            // Single holds one 32-bit float per texel.
            renderTarget = new RenderTarget2D(graphics.GraphicsDevice, shadowMapSize, shadowMapSize, 1, SurfaceFormat.Single);
            dynamicRenderTarget = new RenderTarget2D(graphics.GraphicsDevice, shadowMapSize, shadowMapSize, 1, SurfaceFormat.Single);
            shadowStencilBuffer = new DepthStencilBuffer(graphics.GraphicsDevice, shadowMapSize, shadowMapSize, DepthFormat.Depth24);

            BuildMatrices();
        }

        //a directional light looks along its direction, any other light looks at the origin of the map
        public void BuildMatrices()
        {
            Vector3 target;
            if (directional)
            { target = position + direction; }
            else
            { target = Vector3.Zero; }
            // Target must differ from position. A non-directional light at the origin, or a zero
            // direction, normalizes a zero vector and gives NaN.
            Vector3 lookDirection = Vector3.Normalize(target - position);

            //the up vector must not be parallel to the look direction
            Vector3 up = Vector3.Up;
            // 0.99 means within about 8° of vertical; there the look direction is too close to the
            // default up, so -Z is used instead.
            if (System.Math.Abs(Vector3.Dot(lookDirection, up)) > 0.99F)
            { up = new Vector3(0.0F, 0.0F, -1.0F); }

            view = Matrix.CreateLookAt(position, target, up);
            // A square 90° frustum, so a non-directional light only covers what lies within 45° of
            // its line to the origin.
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1.0F, shadowNearPlane, shadowFarPlane);
        }
    }
}
