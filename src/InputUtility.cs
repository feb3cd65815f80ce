/*
 * Static switches that turn player input off and on in three places: the LeanTouch component on an
 * object named "LeanTouch", raycast blocking on a canvas's CanvasGroup, and a FieldViewHitArea in
 * the scene. Each target is looked up on every call and skipped when missing. The special locks
 * are flags that make the plain unlock methods return early until the matching special unlock
 * clears them.
 */
using Lean.Touch;
using UnityEngine;

public class InputUtility 
{
	private static bool _uiSpecialLock;
	private static bool _leanTouchSpecialLock;

	public static bool IsUILocked => false;
	public static void LockLeanTouch()
	{
		LeanTouch leanTouch = GetLeanTouch();

		if (leanTouch == null)
		return;

		leanTouch.enabled = false;
	}

	public static void LockSpecialLeanTouch()
	{
		_leanTouchSpecialLock = true;
		LockLeanTouch();
	}

	public static void UnlockLeanTouch()
	{
		if(_leanTouchSpecialLock)
		return;

		LeanTouch leanTouch = GetLeanTouch();

		if (leanTouch == null)
			return;

		leanTouch.enabled = true;
	}

	public static void UnlockSpecialLeanTouch()
	{
		_leanTouchSpecialLock = false;
		UnlockLeanTouch();
	}

	public static LeanTouch GetLeanTouch()
	{
		// GameObject.Find only finds active objects, so an inactive LeanTouch object is treated as
		// absent.
		GameObject go = GameObject.Find("LeanTouch");

		if (go == null)
			return null;

		return go.GetComponent<LeanTouch>();
	}

	public static void LockUi(Canvas canvas)
	{
		if (canvas == null)
			return;
		CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
		if (canvasGroup == null)
			return;
		
		canvasGroup.blocksRaycasts = false;	
	}
	
	/// <summary>
	/// Only sets the flag. Pair it with LockUi to actually block raycasts; UnlockSpecialUi leaves
	/// the canvas blocked until UnlockUi runs.
	/// </summary>
	public static void LockSpecialUi()
	{
		Debug.Log("LockSpecialUi");
		_uiSpecialLock = true;
	}
	
	public static void UnlockUi(Canvas canvas)
	{
		if(_uiSpecialLock)
		return;
		
		if (canvas == null)
			return;
		
		CanvasGroup canvasGroup = canvas.GetComponent<CanvasGroup>();
		
		if (canvasGroup == null)
			return;
		
		canvasGroup.blocksRaycasts = true;	
	}
	
	public static void UnlockSpecialUi()
	{
		Debug.Log("UnlockSpecialUi");
		_uiSpecialLock = false;
	}

	public static void LockFruitField()
	{
		FieldViewHitArea fruitField = Object.FindObjectOfType<FieldViewHitArea>();
		
		if(fruitField == null)
			return;
		
		fruitField.Lock();
	}
	
	public static void UnlockFruitField()
	{
		FieldViewHitArea fruitField = Object.FindObjectOfType<FieldViewHitArea>();
		
		if(fruitField == null)
			return;
			
			fruitField.Unlock();
	}

	public static void LockInput(Canvas canvas)
	{
		LockUi(canvas);
		LockLeanTouch();
		LockFruitField();
	}

	public static void UnlockInput(Canvas canvas)
	{
		UnlockUi(canvas);
		UnlockLeanTouch();
		UnlockFruitField();
	}
	
	public static void LockFruitFieldRect(Rect rect)
	{
	}
	
	public static void UnlockFruitFieldRect()
	{
	}
}
