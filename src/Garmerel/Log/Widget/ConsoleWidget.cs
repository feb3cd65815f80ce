using System;
using System.Collections.Generic;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.UI;

namespace Garmerel.Log.Widget
{
	/// <summary>
	/// Log console: the game's log lines since the console was first shown, newest last, in a loop
	/// scroll list whose cells are ConsoleItemViews. A press on a line copies it with its stack
	/// trace to the clipboard.
	/// </summary>
	public class ConsoleWidget : HUDWidget
	{
		private const int MAX_ITEMS = 500;

		[Serializable]
		public class OutputColor
		{
			public Color Log = Color.white;
			public Color Warning = Color.yellow;
			public Color Error = Color.red;
		}

		/// <summary>
		/// Sits on the cell prefab beside the ConsoleItemView: the list tells it which line the cell
		/// shows.
		/// </summary>
		public class Cell : MonoBehaviour
		{
			private void ScrollCellIndex(int index)
			{
				GetComponentInParent<ConsoleWidget>().ShowItem(GetComponent<ConsoleItemView>(), index);
			}
		}

		private static readonly List<ConsoleItem> _items = new List<ConsoleItem>();

		[SerializeField] private OutputColor _colors = new OutputColor();
		[SerializeField] private LoopVerticalScrollRect _list;
		[SerializeField] private Button _clearBtn;

		private bool _isDirty;

		public override void Initialize()
		{
			Application.logMessageReceived += OnLogMessage;
			_clearBtn.onClick.AddListener(Clear);
			_isDirty = true;
		}

		public override void Draw()
		{
			if (!_isDirty)
			{
				return;
			}

			_isDirty = false;
			_list.totalCount = _items.Count;
			_list.RefillCells();
		}

		public override void OnDismiss()
		{
			base.OnDismiss();
			Application.logMessageReceived -= OnLogMessage;
			_clearBtn.onClick.RemoveListener(Clear);
		}

		private void OnLogMessage(string message, string stackTrace, LogType type)
		{
			if (_items.Count >= MAX_ITEMS)
			{
				_items.RemoveAt(0);
			}

			_items.Add(new ConsoleItem(message ?? string.Empty, stackTrace, (EConsoleType)type, _colors));
			_isDirty = true;
		}

		private void Clear()
		{
			_items.Clear();
			_isDirty = true;
		}

		private void ShowItem(ConsoleItemView view, int index)
		{
			ConsoleItem item = _items[index];
			view.item = item;
			view.label.text = item.StripMessage;
			view.label.color = item.Color;

			view.button.onClick.RemoveAllListeners();
			view.button.onClick.AddListener(() => Clipboard.Push(item.Message + "\n" + item.StackTrace));
		}
	}
}
