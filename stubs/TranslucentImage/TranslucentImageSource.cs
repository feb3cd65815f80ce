// Stand-in for Translucent Image (Le Tai, LeTai.Asset.TranslucentImage): the camera component
// that makes the blurred backdrop. No blur is drawn here; it keeps its settings (state only).
using UnityEngine;

namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImageSource : MonoBehaviour
    {
        [SerializeField] private float _size = 5f;

        /// <summary>How many backdrop updates per second at most; 0 stops refreshing it.</summary>
        public float maxUpdateRate = float.PositiveInfinity;

        /// <summary>Blur size.</summary>
        public float Size
        {
            get { return _size; }
            set { _size = value < 0f ? 0f : value; }
        }
    }
}
