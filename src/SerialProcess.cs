using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs steps one after another. A sync step is followed at once by the next; an async step gets
/// its arguments (by default a single continuation Action, OnAsyncFuncDone) and the process waits
/// until that continuation is called. After the last step the completion callback runs.
/// </summary>
public class SerialProcess
{
	private class Step
	{
		public Action<object[]> func;
		public object[] args;
		public bool isAsync;
		public Action<object[]> onDone;
		public object[] onDoneArgs;
	}

	private readonly List<Step> _steps = new List<Step>();

	private Action<object[]> _onComplete;
	private object[] _completeArgs;
	private bool _nextStepOnNewFrame;
	private bool _logSteps;
	private bool _stopOnException;

	private int _currentStep = -1;
	private bool _waitingAsync;
	private bool _isDone;

	public void AddFunc(Action<object[]> func, object[] args = null)
	{
		_steps.Add(new Step { func = func, args = args });
	}

	/// <summary>
	/// onDone runs with onDoneArgs when this step has called its continuation, before the next step.
	/// </summary>
	public void AddAsyncFunc(Action<object[]> func, object[] args = null, Action<object[]> onDone = null, object[] onDoneArgs = null)
	{
		_steps.Add(new Step { func = func, args = args, isAsync = true, onDone = onDone, onDoneArgs = onDoneArgs });
	}

	/// <summary>
	/// nextStepOnNewFrame: each step starts a frame after the previous one (on MainBehavior);
	/// logSteps: each step is logged by name; stopOnException: a throwing step is logged and the
	/// process stops, otherwise the exception goes to the caller.
	/// </summary>
	public void Execute(Action<object[]> onComplete, bool nextStepOnNewFrame = false, bool logSteps = false, bool stopOnException = false, object[] completeArgs = null)
	{
		_onComplete = onComplete;
		_completeArgs = completeArgs;
		_nextStepOnNewFrame = nextStepOnNewFrame;
		_logSteps = logSteps;
		_stopOnException = stopOnException;
		_currentStep = -1;
		_isDone = false;

		RunNext();
	}

	/// <summary>
	/// Continuation of the running async step; a second call for the same step is ignored.
	/// </summary>
	public void OnAsyncFuncDone()
	{
		if (!_waitingAsync)
		{
			return;
		}

		_waitingAsync = false;

		Step step = _steps[_currentStep];
		if (step.onDone != null)
		{
			step.onDone(step.onDoneArgs);
		}

		RunNext();
	}

	private void RunNext()
	{
		if (_nextStepOnNewFrame)
		{
			MainBehavior.Instance.StartCoroutine(RunNextOnNewFrame());
		}
		else
		{
			RunNextNow();
		}
	}

	private IEnumerator RunNextOnNewFrame()
	{
		yield return null;
		RunNextNow();
	}

	private void RunNextNow()
	{
		// Sync steps are run in a loop rather than by recursion, so a long run of them does not nest.
		while (!_isDone)
		{
			_currentStep++;

			if (_currentStep >= _steps.Count)
			{
				_isDone = true;
				if (_onComplete != null)
				{
					_onComplete(_completeArgs);
				}
				return;
			}

			Step step = _steps[_currentStep];

			if (_logSteps)
			{
				Debug.Log("SerialProcess step " + _currentStep + ": " + step.func.Method.Name);
			}

			if (step.isAsync)
			{
				_waitingAsync = true;
				object[] args = step.args ?? new object[] { new Action(OnAsyncFuncDone) };
				if (!Invoke(step, args))
				{
					_waitingAsync = false;
				}
				return;
			}

			if (!Invoke(step, step.args) || _nextStepOnNewFrame)
			{
				if (!_isDone && _nextStepOnNewFrame)
				{
					RunNext();
				}
				return;
			}
		}
	}

	/// <summary>
	/// Returns false when the step threw and the process was stopped.
	/// </summary>
	private bool Invoke(Step step, object[] args)
	{
		if (!_stopOnException)
		{
			step.func(args);
			return true;
		}

		try
		{
			step.func(args);
			return true;
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			_isDone = true;
			return false;
		}
	}
}
