/*
 * Plays the current house's design-plan dialogue. It creates a left bubble and a right bubble from
 * a prefab loaded from Resources, then shows each replica in turn in the bubble that the replica's
 * direction picks. A bubble becomes skippable once it raises its Shown event. A mouse release seen
 * in Update then hides it, and its Hide event moves on to the next replica. After the last
 * replica, or when the house has no dialogue, the bubbles are destroyed and
 * OnDesignPlanDialogueFinished is raised. Init has to run before a dialogue is shown, and the
 * owner has to call Update each frame.
 */
using System;
using UnityEngine;

public class HelperController {
	private GameObject _dialogueBubblePrefab;

	private DialogueLibItem _currentProcessingDialogue;
	private int _currentProcessingDialogueReplicaIndex;
	private bool _isSkipDialogueBubbleAllowed;

	private DialogueBubble _leftDialogueBubble;
	private DialogueBubble _rightDialogueBubble;
	private DialogueBubble _currentDialogueBubble;

	public event Action OnDesignPlanDialogueFinished;

	public void Init() {
		_dialogueBubblePrefab = (GameObject) Resources.Load("DialogueBubble");
	}

	public void ShowCurrentHouseDesignPlanDialogue(Transform transform, Vector2 fromLeftPosition, Vector2 fromRightPosition) {
		_currentProcessingDialogue = DialogueLibrary.Instance.GetItemByHouseID(Main.Instance.player.currentData.house.id);
		// With no dialogue for the house, listeners are still told that it finished, and no
		// bubbles are created.
		if (_currentProcessingDialogue == null) {
			DispatchDialogueFinished();
			return;
		}

		CreateBubbles(transform, fromLeftPosition, fromRightPosition);
		StartDialogue();
	}

	/// <summary>
	/// Assumes bubbles were created; calling it with no dialogue running hits null references.
	/// </summary>
	public void StopDialogue() {
		if (_currentDialogueBubble != null) {
			_currentDialogueBubble.OnShown -= OnCurrentBubbleShown;
			_currentDialogueBubble.OnHide -= OnCurrentBubbleHide;
		}
		// With no current bubble, Update stops looking for clicks.
		_currentDialogueBubble = null;

		GameObject.Destroy(_leftDialogueBubble.gameObject);
		_leftDialogueBubble = null;
		GameObject.Destroy(_rightDialogueBubble.gameObject);
		_rightDialogueBubble = null;

		DispatchDialogueFinished();
	}

	#region PRIVATE

	private void StartDialogue() {
		_currentProcessingDialogueReplicaIndex = 0;
		ContinueDialogue(_currentProcessingDialogueReplicaIndex);
	}

	private void ContinueDialogue(int replicIndex) {
		// Running past the last replica ends the dialogue: with 3 replicas, index 3 stops it.
		if (replicIndex >= _currentProcessingDialogue.replica.Length) {
			StopDialogue();
			return;
		}
		DialogueLibItem.Replica currentReplica = _currentProcessingDialogue.replica[replicIndex];
		// Any direction other than "left", null included, goes to the right bubble.
		_currentDialogueBubble = currentReplica.direction == "left" ? _leftDialogueBubble : _rightDialogueBubble;

		_currentDialogueBubble.Load(currentReplica.header, currentReplica.text);
		// Until the Shown handler runs, the skip flag stays false and clicks are ignored.
		_currentDialogueBubble.OnShown += OnCurrentBubbleShown;
		_currentDialogueBubble.Show();
	}

	private void CreateBubbles(Transform transform, Vector2 fromLeftPosition, Vector2 fromRightPosition) {
		GameObject itemGo = UnityEngine.Object.Instantiate(_dialogueBubblePrefab, transform) as GameObject;
		_leftDialogueBubble = itemGo.GetComponent<DialogueBubble>();
		_leftDialogueBubble.Setup(fromLeftPosition, Vector2.zero, "LeftTop");

		GameObject itemGo2 = UnityEngine.Object.Instantiate(_dialogueBubblePrefab, transform) as GameObject;
		_rightDialogueBubble = itemGo2.GetComponent<DialogueBubble>();
		_rightDialogueBubble.Setup(fromRightPosition, Vector2.zero, "RightTop");
	}

	private void OnCurrentBubbleHide() {
		_currentDialogueBubble.OnHide -= OnCurrentBubbleHide;
		_currentProcessingDialogueReplicaIndex++;
		ContinueDialogue(_currentProcessingDialogueReplicaIndex);
	}

	private void OnCurrentBubbleShown() {
		_isSkipDialogueBubbleAllowed = true;
	}

	private void DispatchDialogueFinished() {
		if (OnDesignPlanDialogueFinished != null) {
			OnDesignPlanDialogueFinished();
		}
	}

	#endregion

	public void Update() {
		if (!_isSkipDialogueBubbleAllowed || _currentDialogueBubble == null) {
			return;
		}

		if (Input.GetMouseButtonUp(0)) {
			ProcessSkipDialogueBubble();
		}
	}

	private void ProcessSkipDialogueBubble() {
		// The flag is cleared first, so further clicks do nothing until the next bubble reports
		// that it is shown.
		_isSkipDialogueBubbleAllowed = false;
		// Removing the handler before adding it keeps exactly one Hide handler on the bubble, so
		// one hide advances one replica.
		_currentDialogueBubble.OnHide -= OnCurrentBubbleHide;
		_currentDialogueBubble.OnHide += OnCurrentBubbleHide;
		_currentDialogueBubble.Hide();
	}

}
