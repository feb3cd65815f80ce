/*
 * Turns Unity mouse events on the field's collider into delegate calls with world x and negated
 * world y, so y grows downward like the row coordinates in the field view. Lock and Unlock keep a
 * count of nested locks, input is ignored while any lock is held, and extra unlocks stop at zero.
 */
using DG.Tweening;
using UnityEngine;

public class FieldViewHitArea : MonoBehaviour {
	public MouseDownDelegate mouseDownDelegate;
	public MouseUpDelegate mouseUpDelegate;
	public MouseDragDelegate mouseDragDelegate;

	private BoxCollider2D _collider;

	int _locks = 0;

	void Awake() {
		_collider = GetComponent<BoxCollider2D>();
	}

	private void OnMouseDown() {
		if (_locks > 0) return;

		// The point at distance 0 along the camera ray is the ray origin, the click point on the
		// camera's near plane.
		Vector2 pos = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(0);

		if (mouseDownDelegate != null)
			mouseDownDelegate(pos.x, -pos.y);
	}

	private void OnMouseUp() {
		if (_locks > 0) return;

		Vector2 pos = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(0);

		if (mouseUpDelegate != null)
			mouseUpDelegate(pos.x, -pos.y);
	}

	private void OnMouseDrag() {
		if (_locks > 0) return;

		Vector2 pos = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(0);

		if (mouseDragDelegate != null)
			mouseDragDelegate(pos.x, -pos.y);
	}

	public void Lock() {
		_locks++;
	}

	public void Unlock() {
		_locks--;
		if (_locks < 0) _locks = 0;
	}

	public delegate void MouseDownDelegate(float x, float y);
	public delegate void MouseDragDelegate(float x, float y);
	public delegate void MouseUpDelegate(float x, float y);

	public void UpdateScale(BaseFieldView field) {
		// Sizes the hit area to cover the field: width and height are twice the field's middle
		// offsets, times the shared field scale.
		transform.localScale = new Vector3(BaseFieldView.fieldScale * field.MiddleX * 2, BaseFieldView.fieldScale * field.MiddleY * 2, BaseFieldView.fieldScale);
		_collider.offset = new Vector2(0.55f,-0.55f);
	}
}
