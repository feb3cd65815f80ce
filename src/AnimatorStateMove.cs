/*
 * On entering the state, puts the Animator's parent at startPosition, turns it toward endPosition,
 * moves it there linearly over duration, then plays nextStateName.
 */
using UnityEngine;
using DG.Tweening;

public class AnimatorStateMove : StateMachineBehaviour {

	public Vector3 startPosition;
	public Vector3 endPosition;
	public float duration;

	public string nextStateName;

	

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex,
		UnityEngine.Animations.AnimatorControllerPlayable controller) {

		animator.transform.parent.localPosition = startPosition;
		animator.transform.parent.DOLookAt(endPosition, 0.1f);
		animator.transform.parent.DOLocalMove(endPosition, duration).SetEase(Ease.Linear).OnComplete(() => {
			animator.Play(nextStateName);
		});
	}
}
