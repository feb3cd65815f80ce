// Stand-in for Unity's Post-processing Stack v1 (UnityEngine.PostProcessing): the profile asset a
// PostProcessingProfileHelper holds. Nothing is drawn here; it is a plain asset.
namespace UnityEngine.PostProcessing
{
    public class PostProcessingProfile : ScriptableObject
    {
    }
}
