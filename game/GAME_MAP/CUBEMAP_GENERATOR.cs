/*
 * Holds the settings of one point from which a cube texture of the scene is rendered. Initialize
 * needs name-independent fields already set (position, cubemapSize): it creates a cube render
 * target of cubemapSize, six look-at views out of position in CubeMapFace order, and one square 90
 * degree projection shared by all faces. The dynamic and saveDDS flags are only stored here.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GAME_MAP
{
    public struct CUBEMAP_GENERATOR
    {
        /// <summary>
        /// near and far planes of the projection used for every face.
        /// </summary>
        public const float nearPlane = 1.0F;
        public const float farPlane = 3000.0F;

        public string name;
        public Vector3 position;
        public int cubemapSize;
        public bool dynamic;        //regenerate the cubemap every frame
        public bool saveDDS;        //save the generated cubemap to a dds file

        public RenderTargetCube CubeRenderTarget;
        public Matrix[] facesView;  //one view for each face, in CubeMapFace order
        public Matrix projectionMatrix;
        public TextureCube cubemap;

        //create the cube render target and the six views looking out of the generator position
        public void Initialize(ref GraphicsDeviceManager graphics)
        {
            // one mip level in Color format, so cubemapSize must be set before Initialize is
            // called.
            CubeRenderTarget = new RenderTargetCube(graphics.GraphicsDevice, cubemapSize, 1, SurfaceFormat.Color);

            facesView = new Matrix[6];
            facesView[(int)CubeMapFace.PositiveX] = Matrix.CreateLookAt(position, position + new Vector3(1.0F, 0.0F, 0.0F), new Vector3(0.0F, 1.0F, 0.0F));
            facesView[(int)CubeMapFace.NegativeX] = Matrix.CreateLookAt(position, position + new Vector3(-1.0F, 0.0F, 0.0F), new Vector3(0.0F, 1.0F, 0.0F));
            // the faces looking along Y use a Z up vector, because an up vector parallel to the
            // look direction would leave CreateLookAt without a valid orientation.
            facesView[(int)CubeMapFace.PositiveY] = Matrix.CreateLookAt(position, position + new Vector3(0.0F, 1.0F, 0.0F), new Vector3(0.0F, 0.0F, -1.0F));
            facesView[(int)CubeMapFace.NegativeY] = Matrix.CreateLookAt(position, position + new Vector3(0.0F, -1.0F, 0.0F), new Vector3(0.0F, 0.0F, 1.0F));
            facesView[(int)CubeMapFace.PositiveZ] = Matrix.CreateLookAt(position, position + new Vector3(0.0F, 0.0F, 1.0F), new Vector3(0.0F, 1.0F, 0.0F));
            facesView[(int)CubeMapFace.NegativeZ] = Matrix.CreateLookAt(position, position + new Vector3(0.0F, 0.0F, -1.0F), new Vector3(0.0F, 1.0F, 0.0F));

            // a 90 degree field of view with aspect 1 makes each face frustum cover exactly one
            // side of the cube, so the six faces meet without gaps or overlaps.
            projectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver2, 1.0F, nearPlane, farPlane);

            // the cubemap texture is taken from the render target once, here.
            cubemap = CubeRenderTarget.GetTexture();
        }
    }
}
