/*
 * Each time the state is left, lowers the Animator's "repeatCount" integer parameter by one, with
 * no clamp at zero.
 */
using UnityEngine;

public class AnimatorStateRepeat : StateMachineBehaviour {

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller) {
		base.OnStateExit(animator, stateInfo, layerIndex, controller);

		animator.SetInteger("repeatCount", animator.GetInteger("repeatCount") - 1);
	}

}
