// Stand-in for the Unity engine's Random: one shared generator.
using System;

namespace UnityEngine
{
    public static class Random
    {
        /// <summary>
        /// One shared generator with no way to choose its seed, unlike Unity, whose
        /// Random.InitState makes a sequence repeatable.
        /// </summary>
        static System.Random s_Rng = new System.Random();

        internal static void Reset() { s_Rng = new System.Random(); }

        /// <summary>An int from min (inclusive) to max (exclusive); min when max is not above it.</summary>
        public static int Range(int min, int max) { return max > min ? s_Rng.Next(min, max) : min; }

        /// <summary>A float from min to max, both inclusive.</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static float value { get { return (float)(s_Rng.Next(0, 16777217) / 16777216.0); } }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                while (true)
                {
                    Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
                    if (v.sqrMagnitude <= 1f) return v;
                }
            }
        }

        public static Quaternion rotation
        {
            get
            {
                while (true)
                {
                    Quaternion q = new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    float n = Quaternion.Dot(q, q);
                    if (n > 1E-6f && n <= 1f)
                    {
                        n = (float)Math.Sqrt(n);
                        return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
                    }
                }
            }
        }
    }
}
