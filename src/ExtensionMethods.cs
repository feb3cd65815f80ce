/*
 * Adds delayed-call helpers to any MonoBehaviour. Each public method starts a coroutine on the
 * given behaviour. The coroutine waits, either for end-of-frame points or with WaitForSeconds, and
 * then runs the callback. The string overload looks up the target method by reflection when it
 * fires. The typed overloads put their arguments in an object array and call the delegate through
 * DynamicInvoke. The coroutine belongs to the behaviour, so deactivating or destroying its
 * GameObject drops the pending call, and delays in seconds follow scaled game time.
 */
using System.Collections;
using System;
using System.Reflection;
using UnityEngine;

public static class ExtensionMethods
{
	#region invoke

	public static void InvokeAfterWaitFrame(this MonoBehaviour behaviour, Action action, int frameCount = 1)
	{
		behaviour.StartCoroutine(InvokeAfterWaitFrameCoroutine(action, frameCount));
	}

	#region private method

	private static IEnumerator InvokeAfterWaitFrameCoroutine(Action action, int frameCount)
	{
		// The loop runs frameCount + 1 times, so the default of 1 waits through two end-of-frame
		// points before the action runs, and 0 still waits through one.
		for (int i = 0; i <= frameCount; i++)
			yield return new WaitForEndOfFrame();
		action.Invoke();
	}

	#endregion

	public static void Invoke(this MonoBehaviour behaviour, float delay, string method, params object[] options)
	{
		behaviour.StartCoroutine(_invoke(behaviour, method, delay, options));
	}

	#region extension methods

	private static IEnumerator _invoke(this MonoBehaviour behaviour, string method, float delay, params object[] options)
	{
		yield return new WaitForSeconds(delay);
		Type instance = behaviour.GetType();
		// Non-public instance methods are searched before public ones, so a private method wins
		// over a public one of the same name. A name with several overloads makes GetMethod throw
		// AmbiguousMatchException.
		MethodInfo mthd = instance.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);

		if (mthd == null)
			mthd = instance.GetMethod(method, BindingFlags.Public | BindingFlags.Instance);

		if (mthd == null)
			throw new Exception("Method " + method + " not found!");

		// options go to the target in order and must match its parameter count and types, or
		// MethodInfo.Invoke throws.
		mthd.Invoke(behaviour, options);
	}

	#endregion

	#region generic types

	public static void Invoke(this MonoBehaviour behaviour, float delay, Action method)
	{
		behaviour.StartCoroutine(_invokeAction(behaviour, method, delay));
	}

	#region ext methods

	private static IEnumerator _invokeAction(this MonoBehaviour behaviour, Action method, float delay)
	{
		yield return new WaitForSeconds(delay);
		method.Invoke();
	}

	#endregion

	public static void Invoke<T>(this MonoBehaviour behaviour, float delay, Action<T> method, T param)
	{
		// The single argument is boxed into an object array, so this overload uses the same
		// DynamicInvoke path as the wider ones.
		behaviour.StartCoroutine(_invokeAction<T>(behaviour, method, delay, new object[] { param }));
	}

	#region ext methods

	private static IEnumerator _invokeAction<T>(this MonoBehaviour behaviour, Action<T> method, float delay, params object[] options)
	{
		yield return new WaitForSeconds(delay);
		method.DynamicInvoke(options);
	}

	#endregion

	public static void Invoke<T1,T2>(this MonoBehaviour behaviour, float delay, Action<T1, T2> method, T1 param1, T2 param2)
	{
		behaviour.StartCoroutine(_invokeAction<T1, T2>(behaviour, method, delay, param1, param2));
	}

	#region ext methods

	private static IEnumerator _invokeAction<T1, T2>(this MonoBehaviour behaviour, Action<T1, T2> method, float delay, params object[] options)
	{
		yield return new WaitForSeconds(delay);
		method.DynamicInvoke(options);
	}

	#endregion

	public static void Invoke<T1, T2, T3>(this MonoBehaviour behaviour, float delay, Action<T1, T2, T3> method, T1 param1, T2 param2, T3 param3)
	{
		behaviour.StartCoroutine(_invokeAction<T1, T2, T3>(behaviour, method, delay, param1, param2, param3));
	}

	#region ext methods

	private static IEnumerator _invokeAction<T1, T2, T3>(this MonoBehaviour behaviour, Action<T1, T2, T3> method, float delay, params object[] options)
	{
		yield return new WaitForSeconds(delay);
		method.DynamicInvoke(options);
	}

	#endregion

	public static void Invoke<T1, T2, T3, T4>(this MonoBehaviour behaviour, float delay, Action<T1, T2, T3, T4> method, T1 param1, T2 param2, T3 param3, T4 param4)
	{
		behaviour.StartCoroutine(_invokeAction<T1, T2, T3, T4>(behaviour, method, delay, param1, param2, param3, param4));
	}

	#region ext methods

	private static IEnumerator _invokeAction<T1, T2, T3, T4>(this MonoBehaviour behaviour, Action<T1, T2, T3, T4> method, float delay, params object[] options)
	{
		yield return new WaitForSeconds(delay);
		method.DynamicInvoke(options);
	}

	#endregion

	#endregion

	#endregion
}
