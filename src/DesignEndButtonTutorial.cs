/*
 * Runs the tutorial step that points at the complete-design button, with the whole build panel
 * lifted to the top layer. Init moves the incoming completion callback into _successCallback and
 * clears onComplete. Once cleared, that callback runs only from OnButtonClick. A click saves the
 * step through TutorialManager, then runs the stored callback, then passes to the base click
 * handling. The overridden SaveStep is empty because saving happens on the click.
 */
using System;
using UI;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

    public class DesignEndButtonTutorial : GUIHelpTutorial
    {
        private BuildPanel _buildPanel;
        private Action _successCallback;

        public DesignEndButtonTutorial(int levelId) : base(levelId)
        {
        }

        protected override void Init()
        {
            // The callback has to be captured before onComplete is cleared, otherwise it would be
            // lost.
            _successCallback = onComplete;
            onComplete = null;
            base.Init();
        }

        protected override void PrepareTargets()
        {
            BaseButton completeDesignButton = HouseEditorSceneManager.instance.GetCompleteDesignButtonForTutorial();
            TutorialUILockController.Instance.AddRestrictedButton(completeDesignButton);
            
            _targetButton = completeDesignButton.GetComponent<Button>();

            _arrowTarget = _targetButton.gameObject;
            _bubbleText = _locale.text9;
            
            _buildPanel = HouseEditorSceneManager.instance.GetBuildPanelForTutorial();

            SetupLeftCharDirection();
            base.PrepareTargets();
        }

        protected override void PlaceTargetsOnTopLayer()
        {
            // The build panel's parent is stored rather than the button's because the whole panel
            // is raised, carrying the button with it.
            _targetDefaultParent = _buildPanel.gameObject.transform.parent;
            utility.PlaceOnTopLayer(_buildPanel.gameObject.transform, false);
        }

        protected override void ResetTargetsPlace()
        {
            if (_targetDefaultParent != null && _buildPanel != null)
            {
                _buildPanel.gameObject.transform.SetParent(_targetDefaultParent);
            }
        }

        protected override void OnButtonClick()
        {
            // The order is: save first, then the success callback, then the base handling. The
            // step is therefore saved before anything the callback starts.
            TutorialManager.Instance.SaveStep(this);
            if (_successCallback != null)
            {
                _successCallback();
            }
            base.OnButtonClick();
        }

        protected override void Clear()
        {
            TutorialUILockController.Instance.DisableRestrictionMode();

            base.Clear();
        }

        protected override void SaveStep()
        {}
    }
