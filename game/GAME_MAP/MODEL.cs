using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GAME_MAP
{
    public struct MODEL
    {
        public string name;
        public string modelAsset;
        public Microsoft.Xna.Framework.Graphics.Model model;

        //bounding box of the model vertices, scaled and then rotated around X, Y and Z
        public BoundingBox ComputeBoundingBox(float rotX, float rotY, float rotZ,
            float scaleX, float scaleY, float scaleZ)
        {
            // Scale is applied first, then rotation about X, then Y, then Z. There is no
            // translation, so the box stays around the model origin.
            Matrix transform = Matrix.CreateScale(scaleX, scaleY, scaleZ) *
                               Matrix.CreateRotationX(rotX) *
                               Matrix.CreateRotationY(rotY) *
                               Matrix.CreateRotationZ(rotZ);

            List<Vector3> points = new List<Vector3>();

            foreach (ModelMesh mesh in model.Meshes)
            {
                //each part reads only the positions of its vertices
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    Vector3[] vertices = new Vector3[part.NumVertices];
                    // Offset and stride are in bytes, and the stride skips the rest of each
                    // vertex, so the position must be the first element of the vertex format.
                    mesh.VertexBuffer.GetData<Vector3>(part.StreamOffset + part.BaseVertex * part.VertexStride, vertices, 0, part.NumVertices, part.VertexStride);

                    for (int i = 0; i < part.NumVertices; i++)
                    {
                        points.Add(Vector3.Transform(vertices[i], transform));
                    }
                }
            }

            //a model without vertices gets an empty box at its origin
            if (points.Count == 0)
            {
                return new BoundingBox(Vector3.Zero, Vector3.Zero);
            }
            return BoundingBox.CreateFromPoints(points);
        }
    }
}
