using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    /// <summary>
    /// The decor shop: a recycled list of the decor items of one category (all when none is given),
    /// cheapest first. A tap on a cell takes the item into the room; a drag scrolls the list, or
    /// takes the item once the finger leaves the panel.
    /// </summary>
    public class BuildPanel : MonoBehaviour
    {
        [SerializeField]
        private LoopVerticalScrollRect _scroll;

        /// <summary>
        /// Every cell the list has created, filled by the cells themselves.
        /// </summary>
        public List<DecorScrollItem> itemList = new List<DecorScrollItem>();

        public event Action OnOpening;

        public DragAndScrollController dragAndScrollController { get; private set; }

        public List<BaseLibItem> FilteredDecors { get; private set; }

        public bool IsOpened { get; private set; }

        public void Load(BuildSceneGUI gui)
        {
            dragAndScrollController = new DragAndScrollController(_scroll, (RectTransform)transform);
            FilteredDecors = new List<BaseLibItem>();
            gameObject.SetActive(false);
        }

        public void Open(DecorCategoryLibItem category = null)
        {
            IsOpened = true;
            gameObject.SetActive(true);

            FilteredDecors = GetDecors(category);
            _scroll.totalCount = FilteredDecors.Count;
            _scroll.RefillCells();

            if (OnOpening != null)
            {
                OnOpening();
            }
        }

        public void Close()
        {
            IsOpened = false;
            dragAndScrollController.Cancel();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The list is put back to its start and held there, so the first cell stays under the
        /// tutorial arrow.
        /// </summary>
        public void PrepareForTutorial()
        {
            _scroll.RefillCells();
            dragAndScrollController.IsScrollLocked = true;
        }

        public void ResetForTutorial()
        {
            dragAndScrollController.IsScrollLocked = false;
        }

        /// <summary>
        /// The cell that shows the first item of the list.
        /// </summary>
        public DecorScrollItem GetTutorialItem()
        {
            DecorLibItem first = FilteredDecors.Count > 0 ? (DecorLibItem)FilteredDecors[0] : null;
            return itemList.Find(item => item.getLibItem() == first);
        }

        private static List<BaseLibItem> GetDecors(DecorCategoryLibItem category)
        {
            List<DecorLibItem> decors = new List<DecorLibItem>();
            foreach (BaseLibItem item in DecorLibrary.Instance.itemsDict.Values)
            {
                DecorLibItem decor = item as DecorLibItem;
                if (decor != null && (category == null || decor.GetCategory() == category))
                {
                    decors.Add(decor);
                }
            }

            decors.Sort((a, b) => a.GetSoftPrice() != b.GetSoftPrice()
                ? a.GetSoftPrice().CompareTo(b.GetSoftPrice())
                : a.id.CompareTo(b.id));

            return decors.ConvertAll(decor => (BaseLibItem)decor);
        }

        /// <summary>
        /// Cells take the pointer themselves, so the list would not scroll on its own: a drag is
        /// handed to the list until the finger leaves the panel, and a press released without a
        /// drag is a tap.
        /// </summary>
        public class DragAndScrollController
        {
            private readonly LoopScrollRect _scroll;

            /// <summary>
            /// Area of the panel; a drag that leaves it takes the item out of the shop.
            /// </summary>
            private readonly RectTransform _panelArea;

            private DecorScrollItem _pressedItem;
            private bool _isScrolling;
            private bool _isDraggedOut;

            /// <summary>
            /// While set, drags inside the panel do not move the list.
            /// </summary>
            public bool IsScrollLocked { get; set; }

            public DragAndScrollController(LoopScrollRect scroll, RectTransform panelArea)
            {
                _scroll = scroll;
                _panelArea = panelArea;
            }

            public void OnItemPointerDown(DecorScrollItem item, PointerEventData eventData)
            {
                _pressedItem = item;
                _isScrolling = false;
                _isDraggedOut = false;
            }

            public void OnItemDrag(DecorScrollItem item, PointerEventData eventData)
            {
                if (item != _pressedItem || _isDraggedOut)
                {
                    return;
                }

                if (!RectTransformUtility.RectangleContainsScreenPoint(_panelArea, eventData.position, eventData.pressEventCamera))
                {
                    StopScrolling(eventData);
                    _isDraggedOut = true;
                    HouseEditorSceneManager.instance.OnMarketDecorDragOut(item.getLibItem());
                    return;
                }

                if (IsScrollLocked)
                {
                    return;
                }

                if (!_isScrolling)
                {
                    _isScrolling = true;
                    _scroll.OnBeginDrag(eventData);
                }

                _scroll.OnDrag(eventData);
            }

            public void OnItemPointerUp(DecorScrollItem item, PointerEventData eventData)
            {
                if (item != _pressedItem)
                {
                    return;
                }

                if (!_isScrolling && !_isDraggedOut)
                {
                    HouseEditorSceneManager.instance.OnMarketDecorClick(item.getLibItem());
                }

                StopScrolling(eventData);
                _pressedItem = null;
            }

            public void Cancel()
            {
                _pressedItem = null;
                _isScrolling = false;
                _isDraggedOut = false;
            }

            private void StopScrolling(PointerEventData eventData)
            {
                if (_isScrolling)
                {
                    _isScrolling = false;
                    _scroll.OnEndDrag(eventData);
                }
            }
        }
    }
}
