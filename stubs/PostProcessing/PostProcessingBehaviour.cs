// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): the component every
// house camera must carry. Nothing is drawn here; it is a plain component (enabled state only).
namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
    }
}
