// Stand-in for Lean Touch (Carlos Wilkes, namespace Lean.Touch): the component (on the object
// "LeanTouch") that reads the touches, or the mouse when there are none, from UnityEngine.Input
// each frame while it is enabled, keeps the fingers that are down in Fingers and raises
// OnFingerTap when a finger goes up soon after it went down without moving far.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanTouch : MonoBehaviour
    {
        /// <summary>The fingers that are down.</summary>
        public static List<LeanFinger> Fingers = new List<LeanFinger>();

        public static event Action<LeanFinger> OnFingerTap;

        /// <summary>Longest press (seconds) that still counts as a tap.</summary>
        public float TapThreshold = 0.2f;

        /// <summary>Farthest move (pixels) that still counts as a tap.</summary>
        public float SwipeThreshold = 50f;

        /// <summary>Whether a finger that is down went down over a uGUI element.</summary>
        public static bool GuiInUse
        {
            get
            {
                foreach (LeanFinger finger in Fingers)
                {
                    if (finger.StartedOverGui)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The fingers that are down, without those that went down over the GUI when asked; null when
        /// a count is required (above 0) and the number differs.
        /// </summary>
        public static List<LeanFinger> GetFingers(bool ignoreStartedOverGui, int requiredFingerCount = 0)
        {
            List<LeanFinger> fingers = new List<LeanFinger>();
            foreach (LeanFinger finger in Fingers)
            {
                if (!(ignoreStartedOverGui && finger.StartedOverGui))
                {
                    fingers.Add(finger);
                }
            }
            if (requiredFingerCount > 0 && fingers.Count != requiredFingerCount)
            {
                return null;
            }
            return fingers;
        }

        protected virtual void Update()
        {
            foreach (LeanFinger finger in Fingers)
            {
                finger.Set = false;
                finger.LastScreenPosition = finger.ScreenPosition;
                finger.Age += Time.unscaledDeltaTime;
            }

            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    UnityEngine.Touch touch = Input.GetTouch(i);
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    {
                        Press(touch.fingerId, touch.position);
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                Press(-1, Input.mousePosition);
            }

            // Fingers not pressed this frame went up.
            for (int i = Fingers.Count - 1; i >= 0; i--)
            {
                LeanFinger finger = Fingers[i];
                if (finger.Set)
                {
                    continue;
                }
                Fingers.RemoveAt(i);
                bool tap = finger.Age <= TapThreshold
                    && (finger.ScreenPosition - finger.StartScreenPosition).magnitude <= SwipeThreshold;
                if (tap && OnFingerTap != null)
                {
                    OnFingerTap(finger);
                }
            }
        }

        protected virtual void OnDisable()
        {
            // Fingers held while disabled (the game's input lock) are dropped without taps.
            Fingers.Clear();
        }

        private static void Press(int index, Vector2 screenPosition)
        {
            LeanFinger finger = Fingers.Find(f => f.Index == index);
            if (finger == null)
            {
                finger = new LeanFinger();
                finger.Index = index;
                finger.StartScreenPosition = screenPosition;
                finger.LastScreenPosition = screenPosition;
                finger.StartedOverGui = PointerOverGui(index);
                Fingers.Add(finger);
            }
            finger.ScreenPosition = screenPosition;
            finger.Set = true;
        }

        /// <summary>Whether the pointer (touch fingerId, -1 the mouse) is over a uGUI element.</summary>
        private static bool PointerOverGui(int index)
        {
            // The engine stand-in has no uGUI hit test yet (EventSystem.IsPointerOverGameObject is
            // asked for in NEEDS.md), so no pointer is over the GUI for now.
            return false;
        }
    }
}
