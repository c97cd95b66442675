// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Matrix): not the real framework, written for this game's calls.
// XNA conventions: row vectors (v' = v * M), translation in M41..M43, right-handed coordinates,
// projection depth from 0 (near plane) to 1 (far plane).
using System;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Only part of XNA's Matrix is given: there are no Translation, Forward, Up or Right
    /// properties, no Decompose, Lerp or CreateFromQuaternion, and matrix times matrix is the only
    /// operator, so +, -, unary minus and scalar products do not compile here.
    /// </summary>
    [Serializable]
    public struct Matrix
    {
        /// <summary>
        /// Unlike XNA's Matrix, this struct defines no ==, !=, Equals, GetHashCode or ToString of
        /// its own, so == between two matrices does not compile and Equals falls back to
        /// ValueType.Equals.
        /// </summary>
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(
            float m11, float m12, float m13, float m14,
            float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34,
            float m41, float m42, float m43, float m44)
        {
            M11 = m11; M12 = m12; M13 = m13; M14 = m14;
            M21 = m21; M22 = m22; M23 = m23; M24 = m24;
            M31 = m31; M32 = m32; M33 = m33; M34 = m34;
            M41 = m41; M42 = m42; M43 = m43; M44 = m44;
        }

        public static Matrix Identity
        {
            get
            {
                return new Matrix(
                    1f, 0f, 0f, 0f,
                    0f, 1f, 0f, 0f,
                    0f, 0f, 1f, 0f,
                    0f, 0f, 0f, 1f);
            }
        }

        public static Matrix CreateTranslation(Vector3 position)
        {
            return CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition)
        {
            Matrix m = Identity;
            m.M41 = xPosition;
            m.M42 = yPosition;
            m.M43 = zPosition;
            return m;
        }

        public static Matrix CreateScale(float scale)
        {
            return CreateScale(scale, scale, scale);
        }

        public static Matrix CreateScale(Vector3 scales)
        {
            return CreateScale(scales.X, scales.Y, scales.Z);
        }

        public static Matrix CreateScale(float xScale, float yScale, float zScale)
        {
            Matrix m = Identity;
            m.M11 = xScale;
            m.M22 = yScale;
            m.M33 = zScale;
            return m;
        }

        /// <summary>Rotation about +X, counter-clockwise looking down the axis: +Y turns towards +Z.</summary>
        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians);
            float s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M22 = c; m.M23 = s;
            m.M32 = -s; m.M33 = c;
            return m;
        }

        /// <summary>Rotation about +Y: +Z turns towards +X, +X towards -Z.</summary>
        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians);
            float s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M13 = -s;
            m.M31 = s; m.M33 = c;
            return m;
        }

        /// <summary>Rotation about +Z: +X turns towards +Y.</summary>
        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians);
            float s = (float)Math.Sin(radians);
            Matrix m = Identity;
            m.M11 = c; m.M12 = s;
            m.M21 = -s; m.M22 = c;
            return m;
        }

        /// <summary>
        /// View matrix of a camera at cameraPosition looking at cameraTarget: the camera looks down its -Z axis.
        /// </summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 zAxis = Vector3.Normalize(cameraPosition - cameraTarget);   // camera backward
            Vector3 xAxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zAxis)); // camera right
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);                        // camera up

            return new Matrix(
                xAxis.X, yAxis.X, zAxis.X, 0f,
                xAxis.Y, yAxis.Y, zAxis.Y, 0f,
                xAxis.Z, yAxis.Z, zAxis.Z, 0f,
                -Vector3.Dot(xAxis, cameraPosition),
                -Vector3.Dot(yAxis, cameraPosition),
                -Vector3.Dot(zAxis, cameraPosition),
                1f);
        }

        public static void CreateLookAt(ref Vector3 cameraPosition, ref Vector3 cameraTarget, ref Vector3 cameraUpVector, out Matrix result)
        {
            result = CreateLookAt(cameraPosition, cameraTarget, cameraUpVector);
        }

        /// <summary>
        /// Right-handed perspective projection: view-space z = -near maps to depth 0, z = -far to depth 1 (after the divide by w = -z).
        /// </summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= MathHelper.Pi)
                throw new ArgumentOutOfRangeException("fieldOfView");
            if (nearPlaneDistance <= 0f)
                throw new ArgumentOutOfRangeException("nearPlaneDistance");
            if (farPlaneDistance <= 0f)
                throw new ArgumentOutOfRangeException("farPlaneDistance");
            if (nearPlaneDistance >= farPlaneDistance)
                throw new ArgumentOutOfRangeException("nearPlaneDistance");

            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            float xScale = yScale / aspectRatio;
            float depth = nearPlaneDistance - farPlaneDistance;

            return new Matrix(
                xScale, 0f, 0f, 0f,
                0f, yScale, 0f, 0f,
                0f, 0f, farPlaneDistance / depth, -1f,
                0f, 0f, nearPlaneDistance * farPlaneDistance / depth, 0f);
        }

        public static void CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance, out Matrix result)
        {
            result = CreatePerspectiveFieldOfView(fieldOfView, aspectRatio, nearPlaneDistance, farPlaneDistance);
        }

        /// <summary>
        /// World matrix of a billboard at objectPosition turned to the camera: its Z axis runs along the line from the
        /// camera to the object, its Y axis is as close to cameraUpVector as that allows.
        /// </summary>
        public static Matrix CreateBillboard(Vector3 objectPosition, Vector3 cameraPosition, Vector3 cameraUpVector, Vector3? cameraForwardVector)
        {
            Vector3 zAxis = objectPosition - cameraPosition;
            float lengthSquared = zAxis.LengthSquared();
            // When the object sits at the camera, XNA negates a supplied cameraForwardVector and
            // uses it unnormalized, while this stub takes the vector as given and normalizes it,
            // so a billboard built this way faces the opposite way from XNA's; with no forward
            // vector both use (0, 0, -1).
            if (lengthSquared < 0.0001f)
            {
                // object at the camera: use the camera's forward direction (XNA's forward is -Z)
                zAxis = cameraForwardVector.HasValue ? cameraForwardVector.Value : new Vector3(0f, 0f, -1f);
                zAxis.Normalize();
            }
            else
            {
                zAxis = zAxis / (float)Math.Sqrt(lengthSquared);
            }

            Vector3 xAxis = Vector3.Normalize(Vector3.Cross(cameraUpVector, zAxis));
            Vector3 yAxis = Vector3.Cross(zAxis, xAxis);

            return new Matrix(
                xAxis.X, xAxis.Y, xAxis.Z, 0f,
                yAxis.X, yAxis.Y, yAxis.Z, 0f,
                zAxis.X, zAxis.Y, zAxis.Z, 0f,
                objectPosition.X, objectPosition.Y, objectPosition.Z, 1f);
        }

        public static Matrix Transpose(Matrix matrix)
        {
            return new Matrix(
                matrix.M11, matrix.M21, matrix.M31, matrix.M41,
                matrix.M12, matrix.M22, matrix.M32, matrix.M42,
                matrix.M13, matrix.M23, matrix.M33, matrix.M43,
                matrix.M14, matrix.M24, matrix.M34, matrix.M44);
        }

        /// <summary>The inverse, by cofactors (Laplace expansion on pairs of rows). A singular matrix gives non-finite values.</summary>
        public static Matrix Invert(Matrix m)
        {
            float a01 = m.M11 * m.M22 - m.M12 * m.M21;
            float a02 = m.M11 * m.M23 - m.M13 * m.M21;
            float a03 = m.M11 * m.M24 - m.M14 * m.M21;
            float a12 = m.M12 * m.M23 - m.M13 * m.M22;
            float a13 = m.M12 * m.M24 - m.M14 * m.M22;
            float a23 = m.M13 * m.M24 - m.M14 * m.M23;

            float b01 = m.M31 * m.M42 - m.M32 * m.M41;
            float b02 = m.M31 * m.M43 - m.M33 * m.M41;
            float b03 = m.M31 * m.M44 - m.M34 * m.M41;
            float b12 = m.M32 * m.M43 - m.M33 * m.M42;
            float b13 = m.M32 * m.M44 - m.M34 * m.M42;
            float b23 = m.M33 * m.M44 - m.M34 * m.M43;

            float det = a01 * b23 - a02 * b13 + a03 * b12 + a12 * b03 - a13 * b02 + a23 * b01;
            float inv = 1f / det;

            Matrix r;
            r.M11 = ( m.M22 * b23 - m.M23 * b13 + m.M24 * b12) * inv;
            r.M12 = (-m.M12 * b23 + m.M13 * b13 - m.M14 * b12) * inv;
            r.M13 = ( m.M42 * a23 - m.M43 * a13 + m.M44 * a12) * inv;
            r.M14 = (-m.M32 * a23 + m.M33 * a13 - m.M34 * a12) * inv;

            r.M21 = (-m.M21 * b23 + m.M23 * b03 - m.M24 * b02) * inv;
            r.M22 = ( m.M11 * b23 - m.M13 * b03 + m.M14 * b02) * inv;
            r.M23 = (-m.M41 * a23 + m.M43 * a03 - m.M44 * a02) * inv;
            r.M24 = ( m.M31 * a23 - m.M33 * a03 + m.M34 * a02) * inv;

            r.M31 = ( m.M21 * b13 - m.M22 * b03 + m.M24 * b01) * inv;
            r.M32 = (-m.M11 * b13 + m.M12 * b03 - m.M14 * b01) * inv;
            r.M33 = ( m.M41 * a13 - m.M42 * a03 + m.M44 * a01) * inv;
            r.M34 = (-m.M31 * a13 + m.M32 * a03 - m.M34 * a01) * inv;

            r.M41 = (-m.M21 * b12 + m.M22 * b02 - m.M23 * b01) * inv;
            r.M42 = ( m.M11 * b12 - m.M12 * b02 + m.M13 * b01) * inv;
            r.M43 = (-m.M41 * a12 + m.M42 * a02 - m.M43 * a01) * inv;
            r.M44 = ( m.M31 * a12 - m.M32 * a02 + m.M33 * a01) * inv;
            return r;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            Matrix r;
            r.M11 = a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41;
            r.M12 = a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42;
            r.M13 = a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43;
            r.M14 = a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44;

            r.M21 = a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41;
            r.M22 = a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42;
            r.M23 = a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43;
            r.M24 = a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44;

            r.M31 = a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41;
            r.M32 = a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42;
            r.M33 = a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43;
            r.M34 = a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44;

            r.M41 = a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41;
            r.M42 = a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42;
            r.M43 = a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43;
            r.M44 = a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44;
            return r;
        }
    }
}
