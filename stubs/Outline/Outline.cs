// Stand-in for Outline Effect (cakeslice): marks a renderer's object to be outlined in one of the
// effect's line colours (0 = lineColor0, 1 = lineColor1). State only.
using UnityEngine;

namespace cakeslice
{
    public class Outline : MonoBehaviour
    {
        public int color;
    }
}
