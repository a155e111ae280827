// A stand-in for the game's script API: a point or direction in the game's world.
using System;

namespace GTA.Math
{
    public struct Vector3
    {
        static readonly Random random = new Random();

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

        /// <summary>
        /// Internal in this stub; the library's Length is public.
        /// </summary>
        internal float Length()
        {
            return (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);
        }

        public Vector3 Normalized
        {
            get
            {
                float length = Length();
                return length == 0 ? Zero : this * (1 / length);
            }
        }

        public static float Distance2D(Vector3 position1, Vector3 position2)
        {
            return new Vector3(position1.X - position2.X, position1.Y - position2.Y, 0).Length();
        }

        /// <summary>
        /// A random unit vector on the ground plane.
        /// </summary>
        public static Vector3 RandomXY()
        {
            double angle = random.NextDouble() * 2 * System.Math.PI;
            return new Vector3((float)System.Math.Cos(angle), (float)System.Math.Sin(angle), 0);
        }

        public static Vector3 operator +(Vector3 left, Vector3 right) { return new Vector3(left.X + right.X, left.Y + right.Y, left.Z + right.Z); }
        public static Vector3 operator -(Vector3 left, Vector3 right) { return new Vector3(left.X - right.X, left.Y - right.Y, left.Z - right.Z); }
        public static Vector3 operator *(Vector3 value, float scale) { return new Vector3(value.X * scale, value.Y * scale, value.Z * scale); }
        public static bool operator ==(Vector3 left, Vector3 right) { return left.X == right.X && left.Y == right.Y && left.Z == right.Z; }
        public static bool operator !=(Vector3 left, Vector3 right) { return !(left == right); }

        public override bool Equals(object obj) { return obj is Vector3 && this == (Vector3)obj; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() << 2 ^ Z.GetHashCode() >> 2; }
        public override string ToString() { return string.Format("X:{0:0.##} Y:{1:0.##} Z:{2:0.##}", X, Y, Z); }
    }
}
