using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// Places a UI pointer next to a UI target. Setup rotates the pointer in 45-degree steps to
    /// face the given side. It then reparents the pointer under the given canvas, or under
    /// WindowsManager's current canvas when none is passed, and makes it the last sibling. Next it
    /// moves the pointer to the target's world position and adds an offset based on the target's
    /// size. It can also mirror the pointer horizontally. The RectTransform overload passes on the
    /// target's position and sizeDelta.
    /// </summary>
    public class UiPointerController : MonoBehaviour
    {
        public void Setup(Canvas canvas, Vector3 targetPosition, Vector2 targetScreenSize, ObjectSide side, ObjectFlipMode flipMode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close)
        {
            var self = GetComponent<RectTransform>();
            Vector2 offset = Vector2.zero;
            var child = self.GetChild(0);
            if (child == null)
            {
                return;
            }

            float sizeDelta = child.GetComponent<RectTransform>().sizeDelta.y;
            Vector3 angle = Vector3.zero;
            // Only LowerRight and Top set an offset; every other side leaves the pointer exactly
            // on the target position.
            switch (side)
            {
                case ObjectSide.UpperRight:                
                    angle = new Vector3(0, 0, 315);
                    break;
                case ObjectSide.Right:
                    angle = new Vector3(0, 0, 270);
                    break;
                case ObjectSide.LowerRight:
                    angle = new Vector3(0, 0, 225);
                    // Worked through with a target of 200 by 80: the offset is (100, -40), half
                    // the width to the right and half the height down. Top uses the same formula.
                    offset = new Vector2(targetScreenSize.x / 2, -targetScreenSize.y / 2);
                    break;
                case ObjectSide.Bottom:
                    angle = new Vector3(0, 0, 180);
                    break;
                case ObjectSide.LowerLeft:
                    angle = new Vector3(0, 0, 135);
                    break;
                case ObjectSide.Left:
                    angle = new Vector3(0, 0, 90);
                    break;
                case ObjectSide.UpperLeft:
                    angle = new Vector3(0, 0, 45);
                    break;
                case ObjectSide.Top:
                    angle = new Vector3(0, 0, 0);
                    offset = new Vector2(targetScreenSize.x / 2, -targetScreenSize.y / 2);
                    break;
                default:
                    break;
            }
            self.rotation = Quaternion.Euler(angle);
            if (canvas == null)
            {
                canvas = WindowsManager.Instance.GetCurrentCanvas();
            }

            // The pointer is parented with worldPositionStays false, and its world position is set
            // afterwards, so the final position does not depend on where it was before.
            transform.SetParent(canvas.transform, false);
            // As the last sibling it draws above the canvas's other children.
            transform.SetAsLastSibling();
            self.position = targetPosition;
            Vector3 newPosition = new Vector3(self.anchoredPosition3D.x + offset.x, self.anchoredPosition3D.y + offset.y, 0f);
            self.anchoredPosition3D = newPosition;
            // Left negates the current x scale rather than setting it, so repeated calls with Left
            // flip the pointer back.
            self.localScale = new Vector3(flipMode == ObjectFlipMode.Left ? -self.localScale.x : self.localScale.x, self.localScale.y, self.localScale.z);
        }

        public void Setup(Canvas canvas, RectTransform target, ObjectSide side, ObjectFlipMode flipMode = ObjectFlipMode.Right, ObjectPositionMode posMode = ObjectPositionMode.Close) 
        {
            // Passes on the target's world position and its sizeDelta as the size used for the
            // offset.
            Setup(canvas, target.position, target.sizeDelta, side, flipMode, ObjectPositionMode.Close);
        }
    }
