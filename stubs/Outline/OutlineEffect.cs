// Stand-in for Outline Effect (cakeslice): the camera effect that draws outlines round objects
// that carry an Outline. Nothing is drawn here; it keeps its settings (state only).
using UnityEngine;

namespace cakeslice
{
    public class OutlineEffect : MonoBehaviour
    {
        public float lineThickness;
        public float fillAmount;
        public Color lineColor0;
        public Color lineColor1;
        public bool cornerOutlines;
        public float alphaCutoff;
    }
}
