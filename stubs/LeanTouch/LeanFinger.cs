// Stand-in for Lean Touch (Carlos Wilkes, namespace Lean.Touch): one finger (or the mouse) that is
// down, as LeanTouch reads it from UnityEngine.Input each frame.
using UnityEngine;

namespace Lean.Touch
{
    public class LeanFinger
    {
        /// <summary>The touch's fingerId, or -1 for the mouse.</summary>
        internal int Index;

        /// <summary>Whether it went down over a uGUI element.</summary>
        public bool StartedOverGui;

        internal Vector2 StartScreenPosition;
        internal Vector2 LastScreenPosition;
        internal Vector2 ScreenPosition;

        /// <summary>Seconds since it went down (unscaled).</summary>
        internal float Age;

        /// <summary>Whether it is still down this frame.</summary>
        internal bool Set;

        /// <summary>The ray from the camera (the main camera when none is given) through the finger.</summary>
        public Ray GetRay(Camera camera = null)
        {
            if (camera == null)
            {
                camera = Camera.main;
            }
            return camera.ScreenPointToRay(ScreenPosition);
        }
    }
}
