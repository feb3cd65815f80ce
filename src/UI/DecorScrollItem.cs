/*
 * A reusable cell in the build panel's decor list. The cell index picks an entry of
 * panel.FilteredDecors. Each redraw destroys the previous preview texture and aborts its pending
 * download. It then shows the price or a lock state from the player's like and house conditions
 * and starts loading the new preview through ImageLoader. Pointer down, drag and up events are
 * forwarded to the panel's drag-and-scroll controller.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Client;
using AssemblyCSharp;


namespace UI
{
    public class DecorScrollItem : BasePanelItem, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        [SerializeField] GameObject _softGroup;
        [SerializeField] GameObject _likeCondition;
        [SerializeField] Text _likeCount;
        [SerializeField] Image _lockIcon;
        [SerializeField] GameObject _houseCondition;
        [SerializeField] Text _houseID;
        [SerializeField] Text softCount;

        [SerializeField] private RawImage preview;
        [SerializeField] private GameObject _loadingFX;

        public RawImage Preview { get { return preview; } }

        Color normalColor = Color.white;
        Color disabledColor = new Color(1, 1, 1, 0.5f);
    
        private BuildPanel panel;
        private DecorLibItem _libItem;

        /// <summary>
        /// Starts at 0, so a first ScrollCellIndex(0) call does not redraw; OnEnable draws that
        /// index instead.
        /// </summary>
        private int lastIdx;

        private Coroutine _currentLoadingCoroutine;



        /// <summary>
        /// Only a changed index triggers a redraw, so repeated calls for the same cell keep the
        /// loaded preview.
        /// </summary>
        private void ScrollCellIndex(int idx)
        {
            if (idx != lastIdx)
            {
                UpdateView(idx);
            }
            lastIdx = idx;
        }


        private void OnEnable()
        {
            // The panel is looked up from BuildSceneGUI on the first enable.
            if (null == panel)
            {
                Init();
            }
            UpdateView(lastIdx);
        }



        private void OnDisable()
        {         
            AbortCurrentLoadingCoroutineIfNeed();
            // The texture is destroyed, but the reference stays until the next UpdateView sets it
            // to null.
            Destroy(preview.texture);
        }


        private void Init()
        {
            panel = BuildSceneGUI.Instance.buildPanel;
        }


        private void UpdateView(int idx)
        {
            _loadingFX.SetActive(false);
            Destroy(preview.texture);
            preview.texture = null;

            // Aborting before loading the new entry keeps a late download for the old index from
            // landing in this cell.
            AbortCurrentLoadingCoroutineIfNeed();

            List<BaseLibItem> decors = panel.FilteredDecors;

            if (null == decors || decors.Count == 0)
            {
                return;
            }

            // An index outside the list leaves the cell empty, with no preview.
            if (decors.Count > idx && idx >= 0)
            {
                Load(decors[idx] as DecorLibItem);
            }
        }


        private void Load(DecorLibItem libItem)
        {
            // Each cell adds itself to the panel's list once, on its first load.
            if (!panel.itemList.Contains(this))
            {
                panel.itemList.Add(this);
            }

            _libItem = libItem;

            bool isLikeConditionMet = Main.Instance.player.DecorLikeConditionMet(libItem);
            bool isHouseConditionMet = Main.Instance.player.DecorHouseConditionMet(libItem);

            if (isLikeConditionMet && isHouseConditionMet)
            {
                SetNormalState();
            }
            else
            {
                SetDisabledState(isLikeConditionMet, isHouseConditionMet);
            }

            // With an empty preview path, no download starts and the loading effect stays off.
            if (!string.IsNullOrEmpty(_libItem.preview))
            {
                _loadingFX.SetActive(true);

                _currentLoadingCoroutine = ImageLoader.Load(_libItem.preview, OnPreviewTextureLoaded);
            }
        }


        private void SetNormalState()
        {
            _softGroup.SetActive(true);
            _likeCondition.SetActive(false);
            _houseCondition.SetActive(false);
            _lockIcon.gameObject.SetActive(false);
            softCount.text = _libItem.GetSoftPrice().ToString();
            preview.color = normalColor;
        }


        private void SetDisabledState(bool likeConditionMet, bool houseConditionMet)
        {
            _softGroup.SetActive(false);
            // Only unmet conditions are shown. For example, if the like condition is met and the
            // house condition is not, only the house requirement from condition.house is visible.
            _likeCondition.SetActive(!likeConditionMet);
            _likeCount.text = _libItem.condition.like.ToString();
            _houseCondition.SetActive(!houseConditionMet);
            _houseID.text = _libItem.condition.house.ToString();
            _lockIcon.gameObject.SetActive(true);
            preview.color = disabledColor;
        }

        private void AbortCurrentLoadingCoroutineIfNeed()
        {
            if (null != _currentLoadingCoroutine)
            {
                ImageLoader.AbortLoading(_currentLoadingCoroutine);
                _currentLoadingCoroutine = null;
            }
        }

        private void OnPreviewTextureLoaded(Texture tex)
        {
            // Cleared so that a later abort does not target a finished coroutine.
            _currentLoadingCoroutine = null;

            _loadingFX.SetActive(false);
            preview.texture = tex;
            // Native size is applied first and then scaled by iconScale on x and y, so the icon's
            // size is the texture's pixel size times that factor.
            preview.SetNativeSize();
            preview.transform.localScale = new Vector3(_libItem.iconScale, _libItem.iconScale, 1);
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            panel.dragAndScrollController.OnItemPointerDown(this, eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            panel.dragAndScrollController.OnItemPointerUp(this, eventData);
        }


        public void OnDrag(PointerEventData eventData)
        {
            panel.dragAndScrollController.OnItemDrag(this, eventData);
        }

        /// <summary>
        /// Compares the category of the entry this cell currently shows; IsStyle does the same for
        /// the style.
        /// </summary>
        public bool IsCategory(DecorCategoryLibItem value)
        {
            return _libItem.GetCategory() == value;
        }

        public bool IsStyle(DecorStyleLibItem value)
        {
            return _libItem.GetStyle() == value;
        }

        public RawImage getPreview()
        {
            return preview;
        }

        public DecorLibItem getLibItem()
        {
            return _libItem;
        }
    }
}
