using UnityEngine;

namespace Garmerel.Log
{
	/// <summary>
	/// One entry of the debug console. A click on a group entry opens its child entries; a toggle
	/// shows or dismisses the entry's widget. Subclasses add their command and where they are listed.
	/// </summary>
	public class HUDNode : MonoBehaviour
	{
		[SerializeField] private HUDWidget _widgetPrefab;

		private HUDWidget _widget;

		public bool IsOn { get; private set; }

		public void SetWidgetPrefab(HUDWidget widgetPrefab)
		{
			_widgetPrefab = widgetPrefab;
		}

		public virtual void OnClick()
		{
			HUDDelegate.Instance.OpenNode(this);
		}

		public virtual void OnToggle(bool isOn)
		{
			if (isOn)
			{
				ShowWidget();
			}
			else
			{
				DismissWidget();
			}
		}

		public virtual bool IsVisible()
		{
			return true;
		}

		public void DismissWidget()
		{
			IsOn = false;

			if (_widget == null)
			{
				return;
			}

			_widget.OnDismiss();
			Destroy(_widget.gameObject);
			_widget = null;
		}

		private void ShowWidget()
		{
			IsOn = true;

			if (_widget != null)
			{
				return;
			}

			if (_widgetPrefab == null)
			{
				Debug.LogWarning("HUD: " + GetType().Name + " has no widget to show");
				return;
			}

			_widget = Instantiate(_widgetPrefab, transform);
			_widget.Attach(this);
			_widget.Initialize();
		}
	}
}
