// Stand-in for the XNA Framework 3.1, written from the project's calls: the math types.
using System;

namespace Microsoft.Xna.Framework
{
    public enum PlayerIndex
    {
        One,
        Two,
        Three,
        Four
    }

    public static class MathHelper
    {
        public const float TwoPi = (float)(Math.PI * 2);

        public static float Clamp(float value, float min, float max)
        {
            return Math.Min(Math.Max(value, min), max);
        }
    }

    public struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public static Vector2 Zero { get { return new Vector2(0, 0); } }
        public static Vector2 One { get { return new Vector2(1, 1); } }

        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// A zero vector has no direction and becomes NaN.
        /// </summary>
        public void Normalize()
        {
            this = this / Length();
        }

        public static Vector2 Normalize(Vector2 value)
        {
            return value / value.Length();
        }

        public static float Distance(Vector2 value1, Vector2 value2)
        {
            return (value1 - value2).Length();
        }

        public static float DistanceSquared(Vector2 value1, Vector2 value2)
        {
            Vector2 d = value1 - value2;
            return d.X * d.X + d.Y * d.Y;
        }

        public static Vector2 Add(Vector2 value1, Vector2 value2)
        {
            return value1 + value2;
        }

        public static Vector2 Divide(Vector2 value, float divider)
        {
            return value / divider;
        }

        /// <summary>
        /// The point is a row vector (x, y, 0, 1) multiplied by the matrix.
        /// </summary>
        public static Vector2 Transform(Vector2 position, Matrix matrix)
        {
            return new Vector2(position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
                               position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
        }

        public static Vector2 operator +(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X + value2.X, value1.Y + value2.Y);
        }

        public static Vector2 operator -(Vector2 value1, Vector2 value2)
        {
            return new Vector2(value1.X - value2.X, value1.Y - value2.Y);
        }

        public static Vector2 operator *(Vector2 value, float scale)
        {
            return new Vector2(value.X * scale, value.Y * scale);
        }

        public static Vector2 operator *(float scale, Vector2 value)
        {
            return value * scale;
        }

        public static Vector2 operator /(Vector2 value, float divider)
        {
            return new Vector2(value.X / divider, value.Y / divider);
        }

        /// <summary>
        /// This stub joins the two components with a comma, each formatted by XnaTrace.Format, so
        /// trace lines can be compared as text; XNA's Vector2 prints named fields in braces
        /// instead.
        /// </summary>
        public override string ToString()
        {
            return XnaTrace.Format(X) + "," + XnaTrace.Format(Y);
        }
    }

    public struct Vector3
    {
        public float X;
        public float Y;
        public float Z;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public static Vector3 Zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
        public static Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }

        public static Vector3 operator *(Vector3 value, float scale)
        {
            return new Vector3(value.X * scale, value.Y * scale, value.Z * scale);
        }
    }

    public struct Rectangle
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int Left { get { return X; } }
        public int Top { get { return Y; } }

        /// <summary>
        /// The left and top edges are inside, the right and bottom edges are not.
        /// </summary>
        public bool Contains(int x, int y)
        {
            return x >= X && x < X + Width && y >= Y && y < Y + Height;
        }

        /// <summary>
        /// This stub prints the four fields separated by commas; XNA's Rectangle prints named
        /// fields in braces.
        /// </summary>
        public override string ToString()
        {
            return X + "," + Y + "," + Width + "," + Height;
        }
    }

    /// <summary>
    /// A 4x4 matrix for row vectors: a point is transformed as (x, y, z, 1) * M, and A * B applies
    /// A first, then B.
    /// </summary>
    public struct Matrix
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        private Matrix(float[] m)
        {
            M11 = m[0]; M12 = m[1]; M13 = m[2]; M14 = m[3];
            M21 = m[4]; M22 = m[5]; M23 = m[6]; M24 = m[7];
            M31 = m[8]; M32 = m[9]; M33 = m[10]; M34 = m[11];
            M41 = m[12]; M42 = m[13]; M43 = m[14]; M44 = m[15];
        }

        internal float[] ToArray()
        {
            return new[] { M11, M12, M13, M14, M21, M22, M23, M24, M31, M32, M33, M34, M41, M42, M43, M44 };
        }

        public static Matrix operator *(Matrix matrix1, Matrix matrix2)
        {
            float[] a = matrix1.ToArray(), b = matrix2.ToArray(), product = new float[16];
            for (int row = 0; row < 4; row++)
                for (int column = 0; column < 4; column++)
                    for (int k = 0; k < 4; k++)
                        product[row * 4 + column] += a[row * 4 + k] * b[k * 4 + column];
            return new Matrix(product);
        }

        public static Matrix CreateScale(float xScale, float yScale, float zScale)
        {
            return new Matrix(new[] { xScale, 0, 0, 0, 0, yScale, 0, 0, 0, 0, zScale, 0, 0, 0, 0, 1f });
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(new[] { c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1f });
        }

        public static Matrix CreateTranslation(float xPosition, float yPosition, float zPosition)
        {
            return new Matrix(new[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, xPosition, yPosition, zPosition, 1f });
        }

        /// <summary>
        /// A right-handed view: the camera looks down its own -Z axis.
        /// </summary>
        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Unit(new Vector3(cameraPosition.X - cameraTarget.X, cameraPosition.Y - cameraTarget.Y, cameraPosition.Z - cameraTarget.Z));
            Vector3 x = Unit(Cross(cameraUpVector, z));
            Vector3 y = Cross(z, x);
            return new Matrix(new[] { x.X, y.X, z.X, 0, x.Y, y.Y, z.Y, 0, x.Z, y.Z, z.Z, 0,
                                      -Dot(x, cameraPosition), -Dot(y, cameraPosition), -Dot(z, cameraPosition), 1 });
        }

        /// <summary>
        /// A right-handed perspective whose near plane is width by height units.
        /// </summary>
        public static Matrix CreatePerspective(float width, float height, float nearPlaneDistance, float farPlaneDistance)
        {
            // This stub checks no arguments and builds the matrix from any distances; XNA throws
            // ArgumentOutOfRangeException when a plane distance is not positive or the near plane
            // is not nearer than the far one.
            float depth = nearPlaneDistance - farPlaneDistance;
            return new Matrix(new[] { 2 * nearPlaneDistance / width, 0, 0, 0, 0, 2 * nearPlaneDistance / height, 0, 0,
                                      0, 0, farPlaneDistance / depth, -1, 0, 0, nearPlaneDistance * farPlaneDistance / depth, 0 });
        }

        private static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        private static float Dot(Vector3 a, Vector3 b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        private static Vector3 Unit(Vector3 v)
        {
            return v * (1 / (float)Math.Sqrt(Dot(v, v)));
        }

        /// <summary>
        /// This stub prints all sixteen elements separated by commas, row by row, through
        /// XnaTrace.Format; XNA's Matrix prints named fields grouped in braces. The camera test in
        /// FrameworkTests compares the effect's traced matrices through this text.
        /// </summary>
        public override string ToString()
        {
            return string.Join(",", Array.ConvertAll(ToArray(), XnaTrace.Format));
        }
    }
}
