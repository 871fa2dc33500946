// Stand-in for the Unity engine, which is not on these machines: vectors, rotations, random
// numbers and layer names, only as far as the scripts, the example and the tests call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Record equality is exact, whereas Unity's vector == allows a tiny difference.
    /// </summary>
    public record struct Vector2(float x, float y)
    {
        public static Vector2 up => new Vector2(0, 1);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public record struct Vector3(float x, float y, float z)
    {
        public Vector3(float x, float y) : this(x, y, 0) { }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);

        /// <summary>
        /// A critically damped spring towards target that reaches it in about smoothTime.
        /// </summary>
        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 currentVelocity, float smoothTime)
        {
            // There is no maxSpeed and no guard against overshooting the target, both of which
            // Unity's SmoothDamp has.
            float omega = 2 / smoothTime, x = omega * Time.deltaTime;
            float decay = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
            Vector3 change = current - target, pull = (currentVelocity + change * omega) * Time.deltaTime;
            currentVelocity = (currentVelocity - pull * omega) * decay;
            return target + (change + pull) * decay;
        }
    }

    /// <summary>
    /// Only Euler angles are stored, so Euler(0, -180, 0) != Euler(0, 180, 0), while Unity's ==
    /// finds the two rotations equal.
    /// </summary>
    public record struct Quaternion(Vector3 eulerAngles)
    {
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(new Vector3(x, y, z));
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);

        public static Vector3 insideUnitSphere
        {
            get
            {
                Vector3 v;
                do v = new Vector3(Unit(), Unit(), Unit()); while (v.x * v.x + v.y * v.y + v.z * v.z > 1);
                return v;
            }
        }

        static float Unit() => (float)random.NextDouble() * 2 - 1;
    }

    public struct LayerMask
    {
        // The project's layers, as ProjectSettings/TagManager.asset lists them.
        static readonly List<string> layers = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "TagManager.asset"))
            .SkipWhile(line => line.Trim() != "layers:").Skip(1).TakeWhile(line => line.StartsWith("  -"))
            .Select(line => line.Substring(3).Trim()).ToList();

        public static int NameToLayer(string layerName) => layers.IndexOf(layerName);
    }
}
