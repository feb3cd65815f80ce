// Stand-in for Lean Touch's LeanCameraZoom (namespace Lean.Touch), in the game's modified form
// (onBeginZooming/onEndZooming are the game's additions). While enabled, pinching two or more
// fingers that did not go down over the GUI changes Zoom (the camera's field of view), kept
// within ZoomMin..ZoomMax; pinching out zooms in.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanCameraZoom : MonoBehaviour
    {
        /// <summary>The field of view; setting it from outside also sets where pinching goes on from.</summary>
        public float Zoom = 60f;
        public float ZoomMin = 10f;
        public float ZoomMax = 60f;

        public Action onBeginZooming;
        public Action onEndZooming;

        private bool _isZooming;

        protected virtual void LateUpdate()
        {
            List<LeanFinger> fingers = LeanTouch.GetFingers(true);
            if (fingers.Count < 2)
            {
                StopZooming();
                return;
            }

            float pinchScale = LeanGesture.GetPinchScale(fingers);
            if (pinchScale == 1f)
            {
                return;
            }

            if (!_isZooming)
            {
                _isZooming = true;
                if (onBeginZooming != null)
                {
                    onBeginZooming();
                }
            }

            Zoom = Mathf.Clamp(Zoom / pinchScale, ZoomMin, ZoomMax);
            Camera camera = GetComponent<Camera>();
            if (camera != null)
            {
                camera.fieldOfView = Zoom;
            }
        }

        protected virtual void OnDisable()
        {
            StopZooming();
        }

        private void StopZooming()
        {
            if (!_isZooming)
            {
                return;
            }
            _isZooming = false;
            if (onEndZooming != null)
            {
                onEndZooming();
            }
        }
    }
}
