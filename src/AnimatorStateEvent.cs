/*
 * Each frame, compares the Animator's layer 0 state with the one seen last frame. When it differs,
 * it invokes every registered action whose key matches the new state's name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class AnimatorStateEvent : MonoBehaviour {

	public Animator animator;
	private AnimatorStateInfo _lastStateInfo;

	public Dictionary<string, Action> statesEnterActions = new Dictionary<string, Action>();

	// Use this for initialization
	void Start () {
		_lastStateInfo = animator.GetCurrentAnimatorStateInfo(0);
	}

	// Update is called once per frame
	void Update () {
		AnimatorStateInfo newStateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// Comparing full path hashes fires actions only on the frame the state changes, not on
		// every frame the state lasts.
		if (newStateInfo.fullPathHash != _lastStateInfo.fullPathHash) {
			_lastStateInfo = newStateInfo;

			foreach (var item in statesEnterActions) {
				if (!_lastStateInfo.IsName(item.Key)) {
					continue;
				}
				if (item.Value != null) {
					item.Value();
				}
			}
		}
	}

}
