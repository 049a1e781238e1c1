// Stand-in for Unity's Mathf.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Mathf, it has no int Clamp.
    /// </summary>
    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int v) { return Math.Abs(v); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static float Clamp01(float value) { return Clamp(value, 0f, 1f); }
    }
}
