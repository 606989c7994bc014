// Stand-in for Unity's math types (UnityEngine.Vector3, Quaternion, Color, Mathf, Random), with only
// what the game's scripts and the engine stand-in call; rotations are handed on to System.Numerics.
using N = System.Numerics;

namespace UnityEngine
{
    /// <summary>
    /// No == is defined here, so Equals compares exactly, while Unity's == treats vectors within a
    /// tiny distance as equal.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 left => new Vector3(-1, 0, 0);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => ((N.Vector3)this).Length();
        /// <summary>
        /// Only a length of exactly 0 gives zero here; Unity gives zero for any vector shorter than
        /// a small threshold.
        /// </summary>
        public Vector3 normalized => magnitude == 0 ? zero : this / magnitude;
        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => a * (1 / d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            var d = target - current;
            return d.magnitude <= maxDistanceDelta ? target : current + d.normalized * maxDistanceDelta;
        }
    }

    public struct Quaternion
    {
        const float Deg = System.MathF.PI / 180;
        internal N.Quaternion q;
        Quaternion(N.Quaternion q) { this.q = q; }
        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);
        // Unity turns about z, then x, then y: the same order as yaw-pitch-roll.
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
        public static Quaternion AngleAxis(float angle, Vector3 axis) =>
            axis.magnitude == 0 ? identity : new Quaternion(N.Quaternion.CreateFromAxisAngle(axis.normalized, angle * Deg));
        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));

        // The rotation that turns forward (z) to the given direction, with y kept as near to up as it can be.
        public static Quaternion LookRotation(Vector3 forward)
        {
            var z = N.Vector3.Normalize(forward);
            var x = N.Vector3.Normalize(N.Vector3.Cross(N.Vector3.UnitY, z));
            var y = N.Vector3.Cross(z, x);
            return new Quaternion(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(x.X, x.Y, x.Z, 0, y.X, y.Y, y.Z, 0, z.X, z.Y, z.Z, 0, 0, 0, 0, 1)));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => N.Vector3.Transform(point, rotation.q);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public static class Mathf
    {
        public static float Round(float f) => System.MathF.Round(f);
        public static float Abs(float f) => System.MathF.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => rng.Next(minInclusive, maxExclusive);
        static float Value() => (float)rng.NextDouble();

        // A random hue, saturation and value, turned to red, green and blue.
        public static Color ColorHSV()
        {
            float h = Value() * 6, s = Value(), v = Value();
            float Channel(float n) { var k = (n + h) % 6; return v - v * s * System.MathF.Max(0, System.MathF.Min(System.MathF.Min(k, 4 - k), 1)); }
            return new Color(Channel(5), Channel(3), Channel(1));
        }
    }
}
