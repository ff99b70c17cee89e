// Stand-in for the Unity engine (UnityEngine): Random, a seedable generator (xorshift128, seeded
// like Unity's with InitState) giving floats, ranges and points in a unit circle or sphere.
using System;

namespace UnityEngine
{
    public static class Random
    {
        struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s_State;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            // the seed is spread over the four words with a linear congruential step
            uint s = (uint)seed;
            s_State.s0 = s;
            s_State.s1 = s = 1812433253u * s + 1u;
            s_State.s2 = s = 1812433253u * s + 1u;
            s_State.s3 = 1812433253u * s + 1u;
        }

        static uint Next()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        /// <summary>A float in [0, 1] (both ends included).</summary>
        public static float value { get { return (Next() & 0x7FFFFF) / (float)0x7FFFFF; } }

        /// <summary>A float in [min, max] (both ends included).</summary>
        public static float Range(float min, float max) { return min + (max - min) * value; }

        /// <summary>An int in [min, max) (max excluded); with max &lt; min, an int in (max, min].</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (max < min) { int span = min - max; return min - (int)(Next() % (uint)span); }
            return min + (int)(Next() % (uint)(max - min));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI);
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
            }
        }
    }
}
