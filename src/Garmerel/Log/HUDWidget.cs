using UnityEngine;

namespace Garmerel.Log
{
	/// <summary>
	/// Panel a console node shows while it is toggled on. Initialize runs when it is shown, Draw
	/// every frame, OnDismiss before it is destroyed.
	/// </summary>
	public abstract class HUDWidget : MonoBehaviour
	{
		public HUDNode ParentNode { get; private set; }

		public abstract void Initialize();

		public abstract void Draw();

		/// <summary>
		/// Stops what the widget runs in the background (its coroutines).
		/// </summary>
		public virtual void OnDismiss()
		{
			StopAllCoroutines();
		}

		public void Attach(HUDNode parentNode)
		{
			ParentNode = parentNode;
		}

		private void Update()
		{
			Draw();
		}
	}
}
