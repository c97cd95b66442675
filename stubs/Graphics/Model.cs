// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics.Model, its meshes, parts and bones):
// not the real framework, written for this game's calls. A model holds its vertex positions; drawing it changes nothing.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public class ModelMeshPart
    {
        public Effect Effect;
        public int NumVertices;
        public int BaseVertex;
        public int StreamOffset;
        public int VertexStride;
    }

    public class ModelMesh
    {
        public List<ModelMeshPart> MeshParts = new List<ModelMeshPart>();
        public VertexBuffer VertexBuffer;

        public void Draw() { }
    }

    public class ModelBone
    {
        public Matrix Transform = Matrix.Identity;
    }

    public class Model
    {
        public List<ModelMesh> Meshes = new List<ModelMesh>();
        public List<ModelBone> Bones = new List<ModelBone>();

        /// <summary>The placeholder model: one mesh holding the corners of the unit cube centred on the origin.</summary>
        public static Model CreateUnitCube()
        {
            Vector3[] corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
                corners[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);

            ModelMesh mesh = new ModelMesh();
            mesh.VertexBuffer = new VertexBuffer(null, corners.Length * sizeof(float) * 3, BufferUsage.None);
            mesh.VertexBuffer.SetData(corners);
            mesh.MeshParts.Add(new ModelMeshPart { NumVertices = corners.Length, VertexStride = sizeof(float) * 3 });

            Model model = new Model();
            model.Meshes.Add(mesh);
            model.Bones.Add(new ModelBone());
            return model;
        }

        public void CopyAbsoluteBoneTransformsTo(Matrix[] destinationBoneTransforms)
        {
            // Each bone's own transform is copied; XNA multiplies in the transforms of its
            // parents.
            for (int i = 0; i < Bones.Count && i < destinationBoneTransforms.Length; i++)
                destinationBoneTransforms[i] = Bones[i].Transform;
        }
    }
}
