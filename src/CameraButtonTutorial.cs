/*
 * Runs the tutorial step that points at the camera button taken from BuildSceneGUI and registers
 * it with the UI lock controller. Unlike the other button steps, PrepareTargets does not call
 * base.PrepareTargets. Instead it lifts the button to the top layer itself through
 * PlaceTargetsOnTopLayer. Init drops the completion callback, Clear turns restriction mode off,
 * and SaveStep stores nothing.
 */
using UI;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

    public class CameraButtonTutorial : GUIHelpTutorial
    {
        public CameraButtonTutorial(int levelId) : base(levelId)
        {
        }

        protected override void Init()
        {
            onComplete = null;
            base.Init();
        }      

        protected override void PrepareTargets()
        {
            BaseButton button = BuildSceneGUI.Instance.GetCameraButtonForTutorial();

            _targetButton = button.GetComponent<Button>();
            _arrowTarget = _targetButton.gameObject;
            _bubbleText = _locale.text8;

            TutorialUILockController.Instance.AddRestrictedButton(button);

            SetupLeftCharDirection();
            PlaceTargetsOnTopLayer();
        }

        protected override void PlaceTargetsOnTopLayer()
        {
            // The parent is recorded before PlaceOnTopLayer moves the button, so it can be put
            // back later.
            _targetDefaultParent = _targetButton.gameObject.transform.parent;
            utility.PlaceOnTopLayer(_targetButton.gameObject.transform);
        }

        protected override void Clear()
        {
            TutorialUILockController.Instance.DisableRestrictionMode();
            base.Clear();
        }

        protected override void SaveStep()
        {
        }
    }
