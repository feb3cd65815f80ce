/*
 * Runs the tutorial step that points the player at an item inside the build panel. PrepareTargets
 * sets up the back button for the tutorial and puts the panel into its tutorial state. It then
 * aims the arrow at the panel's tutorial item and turns world restriction off before calling the
 * base class. While the step runs, the whole panel is lifted to the top layer. Both its parent and
 * its sibling index are remembered so that ResetTargetsPlace can restore its exact place. Clear
 * calls the back-button setup again and resets the panel.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

    public class BuildPanelTutorial : GUIHelpTutorial
    {
        private BuildPanel _buildPanel;
        private int _siblingIndex; 

        public BuildPanelTutorial(int levelId) : base(levelId)
        {
        }

        protected override void PrepareTargets()
        {
            HouseEditorSceneManager.instance.SetupBackButtonForTutorial();

            _buildPanel = HouseEditorSceneManager.instance.GetBuildPanelForTutorial();
            _buildPanel.PrepareForTutorial();
            _arrowTarget = _buildPanel.GetTutorialItem().gameObject; 
            _bubbleText = _locale.text4;

            SetupLeftTopCharDirection();
            HouseEditorSceneManager.instance.ToggleWorldRestriction(false);

            base.PrepareTargets();
        }

        protected override void PlaceTargetsOnTopLayer()
        {
            // The sibling index must be captured before PlaceOnTopLayer moves the panel. Restoring
            // only the parent with SetParent would leave the panel as the last child, which
            // changes its draw order.
            _siblingIndex = _buildPanel.gameObject.transform.GetSiblingIndex();
            _targetDefaultParent = _buildPanel.gameObject.transform.parent;
            utility.PlaceOnTopLayer(_buildPanel.gameObject.transform, false);
        }

        protected override void ShowArrow()
        {
            RectTransform targetRect = _arrowTarget.GetComponent<RectTransform>();
            // The arrow is parented under the item and made the first sibling, so it draws behind
            // the item's other children. SetParent keeps its world position, and the 35-unit rise
            // is applied in the item's local space afterwards.
            _arrow = utility.HiglightWithArrow(targetRect, Vector2.zero, GreenCurvedArrow.TO_RIGHT_TOP);
            _arrow.transform.SetParent(_arrowTarget.transform);
            _arrow.transform.SetAsFirstSibling();
            _arrow.transform.localPosition = new UnityEngine.Vector2(_arrow.transform.localPosition.x, _arrow.transform.localPosition.y + 35f);

            _animationsCounter++;
        }
        
        protected override void ResetTargetsPlace()
        {
            if (_targetDefaultParent != null)
            {
                _buildPanel.gameObject.transform.SetParent(_targetDefaultParent);
                _buildPanel.gameObject.transform.SetSiblingIndex(_siblingIndex);
            }
        }

        /// <summary>
        /// Any user click is handled as if the target had been clicked, so the step does not wait
        /// for a hit on a specific button.
        /// </summary>
        protected override void OnUserClick()
        {
            OnButtonClick();
        }

        protected override void Clear()
        {
            // The same back-button setup is called again on cleanup.
            HouseEditorSceneManager.instance.SetupBackButtonForTutorial();
            _buildPanel.ResetForTutorial();
            base.Clear();
        }
    }
