// Stand-in for DOTween (Demigiant, DG.Tweening): unclamped interpolation of the value types the
// tweens move (eases such as InOutBack overshoot past 0 and 1).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Interpolate
    {
        internal static float Float(float a, float b, float t)
        {
            return a + (b - a) * t;
        }

        internal static int Int(int a, int b, float t)
        {
            return (int)Math.Round(a + (b - a) * (double)t);
        }

        internal static Vector2 Vector2(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(Float(a.x, b.x, t), Float(a.y, b.y, t));
        }

        internal static Vector3 Vector3(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Float(a.x, b.x, t), Float(a.y, b.y, t), Float(a.z, b.z, t));
        }

        internal static Color Color(Color a, Color b, float t)
        {
            return new Color(Float(a.r, b.r, t), Float(a.g, b.g, t), Float(a.b, b.b, t), Float(a.a, b.a, t));
        }

        /// <summary>Normalised lerp along the shorter arc.</summary>
        internal static Quaternion Quaternion(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            float sign = dot < 0f ? -1f : 1f;
            float x = Float(a.x, b.x * sign, t);
            float y = Float(a.y, b.y * sign, t);
            float z = Float(a.z, b.z * sign, t);
            float w = Float(a.w, b.w * sign, t);
            float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            if (length < 1e-6f)
            {
                return b;
            }
            return new Quaternion(x / length, y / length, z / length, w / length);
        }
    }
}
