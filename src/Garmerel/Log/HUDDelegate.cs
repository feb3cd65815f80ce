using System;
using System.Collections.Generic;
using Garmerel.Log.Node;
using Garmerel.Log.Widget;
using UnityEngine;

namespace Garmerel.Log
{
	/// <summary>
	/// The debug console of non-production builds: the backquote key or a three-finger touch opens
	/// it. It lists the visible entries of the open page (the root page or a group's children); a
	/// press clicks an entry, or toggles it when it shows a widget. Widgets are prefabs in
	/// Resources "HUD/&lt;widget name&gt;".
	/// </summary>
	public class HUDDelegate : SingletonBehavior<HUDDelegate>
	{
		private const string WIDGETS_PATH = "HUD/";
		private const float ROW_HEIGHT = 60f;
		private const float ROW_WIDTH = 360f;

		private class NodeInfo
		{
			public readonly string title;
			public readonly Type nodeType;
			public readonly string widgetName;
			public readonly bool isToggle;
			public readonly NodeInfo[] children;

			/// <summary>
			/// The widget of a toggle entry is named after its node (FpsNode shows FpsWidget) unless
			/// widgetType says otherwise.
			/// </summary>
			public NodeInfo(string title, Type nodeType, bool isToggle = false, Type widgetType = null, params NodeInfo[] children)
			{
				this.title = title;
				this.nodeType = nodeType;
				this.isToggle = isToggle;
				this.children = children;
				widgetName = widgetType != null ? widgetType.Name : nodeType.Name.Replace("Node", "Widget");
			}
		}

		private static readonly NodeInfo[] RootNodes =
		{
			new NodeInfo("Money", typeof(MoneyNode), false, null,
				new NodeInfo("Fill money", typeof(FillMoneyNode)),
				new NodeInfo("Fill soft", typeof(FillSoftMoneyNode)),
				new NodeInfo("Fill hard", typeof(FillHardMoneyNode)),
				new NodeInfo("Clear money", typeof(ClearMoneyNode)),
				new NodeInfo("Clear soft", typeof(ClearSoftMoneyNode)),
				new NodeInfo("Clear hard", typeof(ClearHardMoneyNode)),
				new NodeInfo("Soft +20", typeof(IncSoftMoneyNode)),
				new NodeInfo("Soft -20", typeof(DecSoftMoneyNode)),
				new NodeInfo("Hard +20", typeof(IncHardMoneyNode)),
				new NodeInfo("Hard -20", typeof(DecHardMoneyNode))),
			new NodeInfo("Win level", typeof(WinNode)),
			new NodeInfo("Fail turns", typeof(FailTurnsNode)),
			new NodeInfo("Leave one turn", typeof(RemoveTurnsNode)),
			new NodeInfo("Fail locust", typeof(FailLocustNode)),
			new NodeInfo("Shuffle", typeof(ShuffleNode)),
			new NodeInfo("Play level", typeof(PlayLevelNode), true),
			new NodeInfo("Send photo", typeof(SendPhotoNode), true),
			new NodeInfo("Switch house", typeof(SwitchHouseNode), true),
			new NodeInfo("Camera position", typeof(CameraPositionNode), true),
			new NodeInfo("Console", typeof(HUDNode), true, typeof(ConsoleWidget)),
			new NodeInfo("Battle set", typeof(HUDNode), true, typeof(BattleSetWidget)),
			new NodeInfo("FPS", typeof(FpsNode), true),
			new NodeInfo("Heap", typeof(HeapNode), true),
			new NodeInfo("Memory", typeof(MemoryNode), true),
			new NodeInfo("System", typeof(SystemNode), true),
			new NodeInfo("Screen", typeof(ScreenInfoNode), true),
			new NodeInfo("Orientation", typeof(OrientationNode), true),
			new NodeInfo("Max texture size", typeof(MaxTexSizeNode), true),
			new NodeInfo("Graphics API", typeof(GraphicsApiNode), true),
			new NodeInfo("None", typeof(NoneNode))
		};

		private readonly List<HUDNode> _rootNodes = new List<HUDNode>();
		private readonly Dictionary<HUDNode, NodeInfo> _infos = new Dictionary<HUDNode, NodeInfo>();
		private readonly Dictionary<HUDNode, List<HUDNode>> _children = new Dictionary<HUDNode, List<HUDNode>>();

		private HUDNode _openGroup;
		private bool _wasTouchGesture;

		public bool IsOpen { get; private set; }

		/// <summary>
		/// Entries of the open page that are visible now.
		/// </summary>
		public List<HUDNode> VisibleNodes
		{
			get
			{
				List<HUDNode> page = _openGroup != null ? _children[_openGroup] : _rootNodes;
				return page.FindAll(node => node.IsVisible());
			}
		}

		private void Awake()
		{
			DontDestroyOnLoad(gameObject);
			BuildNodes(RootNodes, _rootNodes);
		}

		private void BuildNodes(NodeInfo[] infos, List<HUDNode> nodes)
		{
			foreach (NodeInfo info in infos)
			{
				var nodeObject = new GameObject(info.title);
				nodeObject.transform.SetParent(transform, false);
				var node = (HUDNode)nodeObject.AddComponent(info.nodeType);
				if (info.isToggle)
				{
					node.SetWidgetPrefab(Resources.Load<HUDWidget>(WIDGETS_PATH + info.widgetName));
				}

				_infos.Add(node, info);
				nodes.Add(node);

				if (info.children.Length > 0)
				{
					var children = new List<HUDNode>();
					_children.Add(node, children);
					BuildNodes(info.children, children);
				}
			}
		}

		public void OpenHUD()
		{
			_openGroup = null;
			IsOpen = true;
		}

		public void CloseHUD()
		{
			IsOpen = false;
		}

		/// <summary>
		/// Shows the children of a group entry; an entry without children leaves the page as it is.
		/// </summary>
		public void OpenNode(HUDNode node)
		{
			if (_children.ContainsKey(node))
			{
				_openGroup = node;
			}
		}

		/// <summary>
		/// Back from a group to the root page.
		/// </summary>
		public void Back()
		{
			_openGroup = null;
		}

		/// <summary>
		/// A press on an entry: toggles a widget entry, clicks any other.
		/// </summary>
		public void Press(HUDNode node)
		{
			if (_infos[node].isToggle)
			{
				node.OnToggle(!node.IsOn);
			}
			else
			{
				node.OnClick();
			}
		}

		private void Update()
		{
			if (Main.isProduction)
			{
				return;
			}

			bool isTouchGesture = Input.touchCount >= 3;
			if (Input.GetKeyDown(KeyCode.BackQuote) || (isTouchGesture && !_wasTouchGesture))
			{
				if (IsOpen)
				{
					CloseHUD();
				}
				else
				{
					OpenHUD();
				}
			}
			_wasTouchGesture = isTouchGesture;
		}

		private void OnGUI()
		{
			if (!IsOpen)
			{
				return;
			}

			float y = 0f;
			if (GUI.Button(new Rect(0f, y, ROW_WIDTH, ROW_HEIGHT), _openGroup != null ? "< " + _infos[_openGroup].title : "Close"))
			{
				if (_openGroup != null)
				{
					Back();
				}
				else
				{
					CloseHUD();
				}
				return;
			}

			foreach (HUDNode node in VisibleNodes)
			{
				y += ROW_HEIGHT;
				var rect = new Rect(0f, y, ROW_WIDTH, ROW_HEIGHT);
				NodeInfo info = _infos[node];
				bool isPressed = info.isToggle
					? GUI.Toggle(rect, node.IsOn, info.title) != node.IsOn
					: GUI.Button(rect, info.title);
				if (isPressed)
				{
					Press(node);
					return;
				}
			}
		}
	}
}
