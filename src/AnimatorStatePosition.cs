/*
 * On entering the state, sets the local position and rotation of the Animator's parent, either as
 * absolute values or as an offset from its current pose.
 */
using UnityEngine;

public class AnimatorStatePosition : StateMachineBehaviour {

	public Vector3 newPosition;
	public Vector3 newRotation;

	public bool isAdditional;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex, UnityEngine.Animations.AnimatorControllerPlayable controller) {
		base.OnStateEnter(animator, stateInfo, layerIndex, controller);

		if (isAdditional) {
			// In additive mode the angles add to the current ones and the offset follows the new
			// rotation: starting from identity, newRotation (0,90,0) with newPosition (0,0,1)
			// moves the parent +1 along X.
			Quaternion newRotationEuler = Quaternion.Euler(animator.transform.parent.localRotation.eulerAngles + newRotation);
			animator.transform.parent.localPosition += newRotationEuler * newPosition;
			animator.transform.parent.localRotation = newRotationEuler;
		} else {
			animator.transform.parent.localPosition = newPosition;
			animator.transform.parent.localRotation = Quaternion.Euler(newRotation);
		}
	}

}
