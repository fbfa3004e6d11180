// Part of the stand-in for XNA 3.1: Quaternion with real math (XNA's Hamilton product, rotation
// matrices as System.Numerics builds them). Only the members ObroNex and the game use; not the rest of XNA's API.
using System;

namespace Microsoft.Xna.Framework
{
    public struct Quaternion
    {
        public float X;
        public float Y;
        public float Z;
        public float W;

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        public Quaternion(Vector3 vectorPart, float scalarPart)
        {
            X = vectorPart.X;
            Y = vectorPart.Y;
            Z = vectorPart.Z;
            W = scalarPart;
        }

        public static Quaternion Identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }

        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle)
        {
            float sin = (float)Math.Sin(angle * 0.5f);
            return new Quaternion(axis.X * sin, axis.Y * sin, axis.Z * sin, (float)Math.Cos(angle * 0.5f));
        }

        public static Quaternion CreateFromRotationMatrix(Matrix matrix)
        {
            System.Numerics.Quaternion q = System.Numerics.Quaternion.CreateFromRotationMatrix(matrix.ToNumerics());
            return new Quaternion(q.X, q.Y, q.Z, q.W);
        }

        public static Quaternion Conjugate(Quaternion q)
        {
            return new Quaternion(-q.X, -q.Y, -q.Z, q.W);
        }

        public void Conjugate()
        {
            this = Conjugate(this);
        }

        public static Quaternion Normalize(Quaternion q)
        {
            float inverse = 1f / (float)Math.Sqrt(q.X * q.X + q.Y * q.Y + q.Z * q.Z + q.W * q.W);
            return new Quaternion(q.X * inverse, q.Y * inverse, q.Z * inverse, q.W * inverse);
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        /// Hamilton product a * b (b is applied first when rotating).
        public static Quaternion Multiply(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.X * b.W + b.X * a.W + (a.Y * b.Z - a.Z * b.Y),
                                  a.Y * b.W + b.Y * a.W + (a.Z * b.X - a.X * b.Z),
                                  a.Z * b.W + b.Z * a.W + (a.X * b.Y - a.Y * b.X),
                                  a.W * b.W - (a.X * b.X + a.Y * b.Y + a.Z * b.Z));
        }

        public static Quaternion Multiply(Quaternion q, float scale)
        {
            return new Quaternion(q.X * scale, q.Y * scale, q.Z * scale, q.W * scale);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return Multiply(a, b);
        }

        public static Quaternion operator +(Quaternion a, Quaternion b)
        {
            return new Quaternion(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
        }
    }
}
