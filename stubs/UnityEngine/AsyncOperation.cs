// Stand-in for UnityEngine.AsyncOperation (Unity engine): an operation that
// EngineLoop polls once per frame until it is done; coroutines can yield it.
using System;

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		private readonly Func<AsyncOperation, bool> m_Poll;
		private Action<AsyncOperation> m_Completed;

		// poll is called once per frame; it returns true when the work is done.
		internal AsyncOperation(Func<AsyncOperation, bool> poll)
		{
			m_Poll = poll;
			EngineLoop.AddOperation(this);
		}

		public bool isDone { get; private set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		public bool allowSceneActivation { get; set; } = true;

		public event Action<AsyncOperation> completed
		{
			add
			{
				if (isDone) value(this);
				else m_Completed += value;
			}
			remove { m_Completed -= value; }
		}

		internal bool Poll() => m_Poll == null || m_Poll(this);

		internal void Complete()
		{
			if (isDone) return;
			progress = 1f;
			isDone = true;
			m_Completed?.Invoke(this);
		}
	}
}
