using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Keeps a UI pointer placed over a scene object. Awake caches the
    /// PlaceUIElementAtWorldPosition component, and Update calls its SetPosition every frame.
    /// SetTarget and SetOffset only pass values on to that placer. Setup is a one-time placement.
    /// It rotates the pointer in 45-degree steps to face the chosen side of the target, pushes it
    /// out by half the height of its image toward that side, and can mirror it horizontally.
    /// </summary>
    public class ScenePointerController : MonoBehaviour
    {
        private Transform _target;
        private PlaceUIElementAtWorldPosition _placer;

        private void Awake()
        {
            _placer = GetComponent<PlaceUIElementAtWorldPosition>();
        }

        private void Update()
        {
            // Repositioning every frame keeps the pointer over its target as the camera or target
            // moves.
            _placer.SetPosition();
        }

        public void SetTarget(Transform target)
        {
            // A null target is ignored and the previous target stays in use.
            if (target == null)
            {
                return; 
            }

            _target = target;
            _placer.targetTransform = _target;
        }
        
        public void SetOffset(Vector3 offset)
        {
            _placer.offset = offset;
        }

        public void Setup(Vector3 targetPosition, ObjectSide side, ObjectFlipMode flipMode,
            ObjectPositionMode posMode)
        {
            var self = GetComponent<RectTransform>();
            Vector2 offset = Vector2.zero;
            var child = self.GetChild(0);
            if (child == null)
            {
                return;
            }

            // GetComponentInChildren also checks this object itself, so the size comes from the
            // first Image found there or below. Only its height is used, for both axes.
            float sizeDelta = GetComponentInChildren<Image>().GetComponent<RectTransform>().sizeDelta.y;
            Vector3 angle = Vector3.zero;
            // Top is 0 degrees and each step counterclockwise adds 45. Worked through with an
            // image height of 100: UpperRight gives 315 degrees and an offset of (50, 50), and
            // Bottom gives 180 degrees and (0, -50). Any other side, such as Center, keeps zero
            // rotation and zero offset.
            switch (side)
            {
                case ObjectSide.UpperRight:
                    angle = new Vector3(0, 0, 315);
                    offset = new Vector2(sizeDelta / 2, sizeDelta / 2);
                    break;
                case ObjectSide.Right:
                    angle = new Vector3(0, 0, 270);
                    offset = new Vector2(sizeDelta / 2, 0f);
                    break;
                case ObjectSide.LowerRight:
                    angle = new Vector3(0, 0, 225);
                    offset = new Vector2(sizeDelta / 2, -sizeDelta / 2);
                    break;
                case ObjectSide.Bottom:
                    angle = new Vector3(0, 0, 180);
                    offset = new Vector2(0f, -sizeDelta / 2);
                    break;
                case ObjectSide.LowerLeft:
                    angle = new Vector3(0, 0, 135);
                    offset = new Vector2(-sizeDelta / 2, -sizeDelta / 2);
                    break;
                case ObjectSide.Left:
                    angle = new Vector3(0, 0, 90);
                    offset = new Vector2(-sizeDelta / 2, 0f);
                    break;
                case ObjectSide.UpperLeft:
                    angle = new Vector3(0, 0, 45);
                    offset = new Vector2(-sizeDelta / 2, sizeDelta / 2);
                    break;
                case ObjectSide.Top:
                    angle = new Vector3(0, 0, 0);
                    offset = new Vector2(0f, sizeDelta / 2);
                    break;
                default: break;
            }

            self.rotation = Quaternion.Euler(angle);
            // The world position is set first, and then the offset is added in anchored units.
            self.position = targetPosition;
            Vector3 newPosition = new Vector3(self.anchoredPosition3D.x + offset.x,
                self.anchoredPosition3D.y + offset.y, 0f);
            self.anchoredPosition3D = newPosition;
            // Left negates the current x scale instead of setting it. The result therefore depends
            // on the scale before the call, so two calls with Left cancel each other out.
            self.localScale = new Vector3 (flipMode == ObjectFlipMode.Left ? -self.localScale.x : self.localScale.x,
                self.localScale.y, self.localScale.z);
        }

        /// <summary>
        /// This reads the target's position once and does not set it as the placer's target to
        /// follow.
        /// </summary>
        public void Setup(Transform target, ObjectSide side, ObjectFlipMode flipMode, ObjectPositionMode posMode)
        {
            Setup(target.position, side, flipMode, posMode);
        }
    }
