// Stand-in for Lean Touch (Carlos Wilkes, namespace Lean.Touch): gestures worked out from the
// fingers' positions this frame and last frame (twist, move, pinch).
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public static class LeanGesture
    {
        /// <summary>
        /// Degrees the fingers turned round their centre since last frame (positive
        /// anticlockwise); 0 with fewer than two fingers.
        /// </summary>
        public static float GetTwistDegrees(List<LeanFinger> fingers)
        {
            if (fingers == null || fingers.Count < 2)
            {
                return 0f;
            }

            Vector2 center = GetScreenCenter(fingers, false);
            Vector2 lastCenter = GetScreenCenter(fingers, true);
            float total = 0f;
            foreach (LeanFinger finger in fingers)
            {
                Vector2 a = finger.LastScreenPosition - lastCenter;
                Vector2 b = finger.ScreenPosition - center;
                if (a.sqrMagnitude > 0f && b.sqrMagnitude > 0f)
                {
                    total += Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
                }
            }
            return total / fingers.Count;
        }

        /// <summary>How far the fingers' centre moved on screen since last frame.</summary>
        internal static Vector2 GetScreenDelta(List<LeanFinger> fingers)
        {
            if (fingers == null || fingers.Count == 0)
            {
                return Vector2.zero;
            }
            return GetScreenCenter(fingers, false) - GetScreenCenter(fingers, true);
        }

        /// <summary>Spread of the fingers now over last frame (above 1: pinched out); 1 with fewer than two.</summary>
        internal static float GetPinchScale(List<LeanFinger> fingers)
        {
            if (fingers == null || fingers.Count < 2)
            {
                return 1f;
            }
            float spread = GetSpread(fingers, false);
            float lastSpread = GetSpread(fingers, true);
            return lastSpread > 0f && spread > 0f ? spread / lastSpread : 1f;
        }

        private static Vector2 GetScreenCenter(List<LeanFinger> fingers, bool last)
        {
            Vector2 sum = Vector2.zero;
            foreach (LeanFinger finger in fingers)
            {
                sum += last ? finger.LastScreenPosition : finger.ScreenPosition;
            }
            return sum / fingers.Count;
        }

        private static float GetSpread(List<LeanFinger> fingers, bool last)
        {
            Vector2 center = GetScreenCenter(fingers, last);
            float sum = 0f;
            foreach (LeanFinger finger in fingers)
            {
                sum += ((last ? finger.LastScreenPosition : finger.ScreenPosition) - center).magnitude;
            }
            return sum / fingers.Count;
        }
    }
}
