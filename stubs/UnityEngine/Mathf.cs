// Part of the stand-in of the Unity engine: Mathf, the float helpers the game uses.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return value < 0f ? 0f : value > 1f ? 1f : value;
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : value > max ? max : value;
        }

        // Rounds half to even, as Unity does.
        public static int RoundToInt(float value)
        {
            return (int)Math.Round(value);
        }

        // Wraps t into 0 <= result < length.
        public static float Repeat(float t, float length)
        {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }
    }
}
