// Stand-in for Translucent Image (Le Tai, LeTai.Asset.TranslucentImage): the blurred-backdrop
// image used as the window curtain. It behaves as a plain Image here (no blur is drawn).
using UnityEngine.UI;

namespace LeTai.Asset.TranslucentImage
{
    public class TranslucentImage : Image
    {
    }
}
