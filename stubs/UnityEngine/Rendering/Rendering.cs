// Stand-in for the UnityEngine.Rendering namespace (Unity engine): only the shadow-casting mode enum.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
