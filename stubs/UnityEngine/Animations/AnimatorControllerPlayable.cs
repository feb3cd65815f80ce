// Stand-in for UnityEngine.Animations.AnimatorControllerPlayable (Unity engine): the controller handle
// passed to StateMachineBehaviour callbacks; no controller runs here.
namespace UnityEngine.Animations
{
	public struct AnimatorControllerPlayable
	{
		public static AnimatorControllerPlayable Null => default(AnimatorControllerPlayable);
	}
}
