/*
 * Turns LeanTouch taps into OnLocationTap events that carry the GameObject whose collider the
 * tap's ray hits first. Taps over the GUI are ignored.
 */
using System;
using Lean.Touch;
using UnityEngine;

public class LocationInputManager : MonoBehaviour
{
	public static event Action<GameObject> OnLocationTap;
	
	private void Awake()
	{
		// Subscribes in Awake and unsubscribes in OnDestroy, so taps are handled even while the
		// component is disabled.
		LeanTouch.OnFingerTap += OnTapDone;
	}
	
	
	protected virtual void OnDestroy()
	{
		LeanTouch.OnFingerTap -= OnTapDone;
	}
	
	private void OnTapDone(LeanFinger finger)
	{
		if (LeanTouch.GuiInUse == true)
			return;

		Ray ray = finger.GetRay();
		RaycastHit raycastHit = new RaycastHit();

		if (Physics.Raycast(ray, out raycastHit, Mathf.Infinity) == true)
		{
			if (raycastHit.collider != null && raycastHit.collider.gameObject != null)
			{
				if (OnLocationTap != null)
				{
					OnLocationTap.Invoke(raycastHit.collider.gameObject);
				}
			}
		}
	}
}
