// Part of the stand-in for XNA 3.1: Point, Rectangle, BoundingSphere and BoundingFrustum with a real
// frustum-plane test. Only the members the game uses; not the rest of XNA's API.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Point
    {
        public int X;
        public int Y;

        public Point(int x, int y)
        {
            X = x;
            Y = y;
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
    }

    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }

    public struct BoundingSphere
    {
        public Vector3 Center;
        public float Radius;

        public BoundingSphere(Vector3 center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    public class BoundingFrustum
    {
        /// Planes (a, b, c, d) whose normals point inwards: a*x + b*y + c*z + d >= 0 inside.
        private Vector4[] planes = new Vector4[6];

        public BoundingFrustum(Matrix value)
        {
            // Clip space of v * value: -w <= x <= w, -w <= y <= w, 0 <= z <= w.
            Vector4 x = new Vector4(value.M11, value.M21, value.M31, value.M41);
            Vector4 y = new Vector4(value.M12, value.M22, value.M32, value.M42);
            Vector4 z = new Vector4(value.M13, value.M23, value.M33, value.M43);
            Vector4 w = new Vector4(value.M14, value.M24, value.M34, value.M44);
            planes[0] = ClipPlane(w, x, 1);
            planes[1] = ClipPlane(w, x, -1);
            planes[2] = ClipPlane(w, y, 1);
            planes[3] = ClipPlane(w, y, -1);
            planes[4] = ClipPlane(new Vector4(0, 0, 0, 0), z, 1);
            planes[5] = ClipPlane(w, z, -1);
        }

        private static Vector4 ClipPlane(Vector4 a, Vector4 b, float sign)
        {
            Vector4 p = new Vector4(a.X + sign * b.X, a.Y + sign * b.Y, a.Z + sign * b.Z, a.W + sign * b.W);
            float length = (float)Math.Sqrt(p.X * p.X + p.Y * p.Y + p.Z * p.Z);
            return new Vector4(p.X / length, p.Y / length, p.Z / length, p.W / length);
        }

        public ContainmentType Contains(BoundingSphere sphere)
        {
            bool inside = true;
            for (int i = 0; i < 6; i++)
            {
                Vector4 p = planes[i];
                float distance = p.X * sphere.Center.X + p.Y * sphere.Center.Y + p.Z * sphere.Center.Z + p.W;
                if (distance < -sphere.Radius)
                {
                    return ContainmentType.Disjoint;
                }
                if (distance < sphere.Radius)
                {
                    inside = false;
                }
            }
            return inside ? ContainmentType.Contains : ContainmentType.Intersects;
        }
    }
}
