// Stand-in for Lean Touch's LeanCameraMove (namespace Lean.Touch), in the game's modified form
// (BoundsX/BoundsZ and the onBeginMoving/onEndMoving events are the game's additions). While
// enabled, dragging fingers that did not go down over the GUI move this camera over the ground
// plane (y = 0) so the ground point under the fingers stays under them, kept within BoundsX (min,
// max x) and BoundsZ (min, max z).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Lean.Touch
{
    public class LeanCameraMove : MonoBehaviour
    {
        public Vector2 BoundsX;
        public Vector2 BoundsZ;

        public Action onBeginMoving;
        public Action onEndMoving;

        private bool _isMoving;

        protected virtual void LateUpdate()
        {
            List<LeanFinger> fingers = LeanTouch.GetFingers(true);
            if (fingers.Count == 0)
            {
                StopMoving();
                return;
            }

            Vector2 screenDelta = LeanGesture.GetScreenDelta(fingers);
            if (screenDelta == Vector2.zero)
            {
                return;
            }

            Camera camera = GetComponent<Camera>();
            if (camera == null)
            {
                camera = Camera.main;
            }
            Vector2 screenPoint = fingers[0].ScreenPosition;
            Vector3 now;
            Vector3 before;
            if (camera == null
                || !GroundPoint(camera, screenPoint, out now)
                || !GroundPoint(camera, screenPoint - screenDelta, out before))
            {
                return;
            }

            if (!_isMoving)
            {
                _isMoving = true;
                if (onBeginMoving != null)
                {
                    onBeginMoving();
                }
            }

            Vector3 position = transform.position + (before - now);
            position.x = Mathf.Clamp(position.x, BoundsX.x, BoundsX.y);
            position.z = Mathf.Clamp(position.z, BoundsZ.x, BoundsZ.y);
            transform.position = position;
        }

        protected virtual void OnDisable()
        {
            StopMoving();
        }

        private void StopMoving()
        {
            if (!_isMoving)
            {
                return;
            }
            _isMoving = false;
            if (onEndMoving != null)
            {
                onEndMoving();
            }
        }

        private static bool GroundPoint(Camera camera, Vector2 screenPoint, out Vector3 point)
        {
            Ray ray = camera.ScreenPointToRay(screenPoint);
            point = Vector3.zero;
            if (Mathf.Abs(ray.direction.y) < 1e-6f)
            {
                return false;
            }
            float distance = -ray.origin.y / ray.direction.y;
            if (distance < 0f)
            {
                return false;
            }
            point = ray.origin + ray.direction * distance;
            return true;
        }
    }
}
