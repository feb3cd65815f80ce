// Stand-in for the base class of Loop Scroll Rect (qiankanglai's UGUI extension, namespace
// UnityEngine.UI) that the game's LoopVerticalScrollRect derives from. It shows totalCount cells
// with only as many cell objects as cover the view: clones of cellPrefab (reused), each told its
// index by a ScrollCellIndex(int) message. The content moves by a left-button drag (between
// OnBeginDrag and OnEndDrag) or the scroll wheel and never past the first or last cell; every
// frame the subclass's UpdateItems adds or removes cells at both ends. Positions along the scroll
// axis are plain numbers, measured as in the view's space with the view starting at 0 and the
// content at its anchored position.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LoopScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        /// <summary>The cell object; cells are clones of it.</summary>
        public GameObject cellPrefab;

        /// <summary>How many cells the list has.</summary>
        public int totalCount;

        public RectTransform content;

        /// <summary>The visible area; this object's own RectTransform when not set.</summary>
        public RectTransform viewport;

        /// <summary>How far (pixels) cells may lie outside the view before they are removed.</summary>
        public float threshold = 100f;

        public float scrollSensitivity = 1f;

        protected float contentSpacing;
        protected GridLayoutGroup m_GridLayout;
        /// <summary>+1 when the content runs along the positive axis, -1 (vertical) when it runs down.</summary>
        protected int directionSign = 1;
        /// <summary>Index of the first shown cell.</summary>
        protected int itemTypeStart;
        /// <summary>Index after the last shown cell.</summary>
        protected int itemTypeEnd;

        private readonly List<RectTransform> _items = new List<RectTransform>();
        private readonly Stack<RectTransform> _pool = new Stack<RectTransform>();
        private readonly List<float> _rowSizes = new List<float>();
        private float _contentLength;
        private bool _dragging;

        /// <summary>Size along the axis of one cell row, spacing included.</summary>
        protected abstract float GetSize(RectTransform item);

        /// <summary>The scroll-axis part of a vector.</summary>
        protected abstract float GetDimension(Vector2 vector);

        /// <summary>A vector with this value on the scroll axis.</summary>
        protected abstract Vector2 GetVector(float value);

        /// <summary>Adds or removes cells at both ends so the content covers the view; true if changed.</summary>
        protected abstract bool UpdateItems(Bounds viewBounds, Bounds contentBounds);

        protected override void Awake()
        {
            if (content == null)
            {
                return;
            }
            m_GridLayout = content.GetComponent<GridLayoutGroup>();
            if (m_GridLayout != null)
            {
                contentSpacing = GetDimension(m_GridLayout.spacing);
            }
            else
            {
                HorizontalOrVerticalLayoutGroup layout = content.GetComponent<HorizontalOrVerticalLayoutGroup>();
                contentSpacing = layout != null ? layout.spacing : 0f;
            }
        }

        /// <summary>Throws the shown cells away and shows the list again from its first cell.</summary>
        public void RefillCells()
        {
            if (content == null)
            {
                return;
            }

            foreach (RectTransform item in _items)
            {
                item.gameObject.SetActive(false);
                _pool.Push(item);
            }
            _items.Clear();
            _rowSizes.Clear();
            _contentLength = 0f;
            itemTypeStart = 0;
            itemTypeEnd = 0;
            SetContentPosition(0f);

            float viewLength = ViewLength();
            float size = 1f;
            while (size > 0f && _contentLength < viewLength)
            {
                size = NewItemAtEnd();
            }
        }

        protected virtual void LateUpdate()
        {
            if (content == null)
            {
                return;
            }
            UpdateItems(ViewBounds(), ContentBounds());
            ClampContent();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            _dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!_dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive())
            {
                return;
            }
            MoveContent(GetDimension(eventData.delta));
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left)
            {
                return;
            }
            _dragging = false;
        }

        protected override void OnDisable()
        {
            _dragging = false;
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
            MoveContent(directionSign * GetDimension(eventData.scrollDelta) * scrollSensitivity);
        }

        /// <summary>Adds a row of cells after the last one; returns its size (0 when the list ended).</summary>
        protected float NewItemAtEnd()
        {
            if (itemTypeEnd >= totalCount || cellPrefab == null)
            {
                return 0f;
            }

            float size = 0f;
            int perRow = CellsPerRow();
            for (int i = 0; i < perRow && itemTypeEnd < totalCount; i++)
            {
                RectTransform item = TakeItem(itemTypeEnd);
                item.SetAsLastSibling();
                _items.Add(item);
                size = Mathf.Max(size, GetSize(item));
                itemTypeEnd++;
            }
            _rowSizes.Add(size);
            SetContentLength(_contentLength + size);
            return size;
        }

        /// <summary>Adds a row of cells before the first one; returns its size (0 at the list start).</summary>
        protected float NewItemAtStart()
        {
            if (itemTypeStart <= 0 || cellPrefab == null)
            {
                return 0f;
            }

            float size = 0f;
            int perRow = CellsPerRow();
            for (int i = 0; i < perRow && itemTypeStart > 0; i++)
            {
                itemTypeStart--;
                RectTransform item = TakeItem(itemTypeStart);
                item.SetAsFirstSibling();
                _items.Insert(0, item);
                size = Mathf.Max(size, GetSize(item));
            }
            _rowSizes.Insert(0, size);
            SetContentLength(_contentLength + size);
            // The content grows before its start, so it moves back to keep the cells in place.
            SetContentPosition(ContentPosition() - directionSign * size);
            return size;
        }

        /// <summary>Removes the last row of cells; returns its size (0 when only one row is left).</summary>
        protected float DeleteItemAtEnd()
        {
            if (_rowSizes.Count <= 1)
            {
                return 0f;
            }

            int inRow = _items.Count % CellsPerRow();
            if (inRow == 0)
            {
                inRow = CellsPerRow();
            }
            for (int i = 0; i < inRow; i++)
            {
                ReturnItem(_items.Count - 1);
                itemTypeEnd--;
            }
            float size = _rowSizes[_rowSizes.Count - 1];
            _rowSizes.RemoveAt(_rowSizes.Count - 1);
            SetContentLength(_contentLength - size);
            return size;
        }

        /// <summary>Removes the first row of cells; returns its size (0 when only one row is left).</summary>
        protected float DeleteItemAtStart()
        {
            if (_rowSizes.Count <= 1)
            {
                return 0f;
            }

            int perRow = CellsPerRow();
            for (int i = 0; i < perRow; i++)
            {
                ReturnItem(0);
                itemTypeStart++;
            }
            float size = _rowSizes[0];
            _rowSizes.RemoveAt(0);
            SetContentLength(_contentLength - size);
            SetContentPosition(ContentPosition() + directionSign * size);
            return size;
        }

        private int CellsPerRow()
        {
            if (m_GridLayout != null && m_GridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
            {
                return Mathf.Max(1, m_GridLayout.constraintCount);
            }
            return 1;
        }

        private RectTransform TakeItem(int index)
        {
            RectTransform item = null;
            while (item == null && _pool.Count > 0)
            {
                item = _pool.Pop();
            }
            if (item == null)
            {
                GameObject clone = Instantiate(cellPrefab, content);
                item = clone.GetComponent<RectTransform>();
            }
            item.gameObject.SetActive(true);
            SendCellIndex(item.gameObject, index);
            return item;
        }

        private void ReturnItem(int position)
        {
            RectTransform item = _items[position];
            _items.RemoveAt(position);
            item.gameObject.SetActive(false);
            _pool.Push(item);
        }

        /// <summary>Calls ScrollCellIndex(int) on every script of the cell, as Unity's SendMessage does.</summary>
        private static void SendCellIndex(GameObject cell, int index)
        {
            foreach (MonoBehaviour script in cell.GetComponents<MonoBehaviour>())
            {
                for (System.Type type = script.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    MethodInfo method = type.GetMethod("ScrollCellIndex",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, new[] { typeof(int) }, null);
                    if (method != null)
                    {
                        method.Invoke(script, new object[] { index });
                        break;
                    }
                }
            }
        }

        private void MoveContent(float delta)
        {
            if (content == null)
            {
                return;
            }
            SetContentPosition(ContentPosition() + delta);
            ClampContent();
        }

        /// <summary>No gap before the first cell, nor after the last one when the list is longer than the view.</summary>
        private void ClampContent()
        {
            float start = directionSign * ContentPosition();
            float viewLength = ViewLength();
            if (itemTypeEnd >= totalCount && start + _contentLength < viewLength)
            {
                start = viewLength - _contentLength;
            }
            if (itemTypeStart <= 0 && start > 0f)
            {
                start = 0f;
            }
            SetContentPosition(directionSign * start);
        }

        private float ViewLength()
        {
            RectTransform view = viewport != null ? viewport : transform as RectTransform;
            return view != null ? Mathf.Abs(GetDimension(view.rect.size)) : 0f;
        }

        private Bounds ViewBounds()
        {
            float length = ViewLength();
            return new Bounds(GetVector(directionSign * length / 2f), GetVector(length));
        }

        private Bounds ContentBounds()
        {
            return new Bounds(GetVector(ContentPosition() + directionSign * _contentLength / 2f), GetVector(_contentLength));
        }

        private float ContentPosition()
        {
            return GetDimension(content.anchoredPosition);
        }

        private void SetContentPosition(float value)
        {
            Vector2 position = content.anchoredPosition;
            content.anchoredPosition = position - GetVector(GetDimension(position)) + GetVector(value);
        }

        private void SetContentLength(float value)
        {
            _contentLength = value;
            Vector2 size = content.sizeDelta;
            content.sizeDelta = size - GetVector(GetDimension(size)) + GetVector(value);
        }
    }
}
