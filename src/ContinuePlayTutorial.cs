/*
 * Runs the tutorial step that points at the play button and restricts the UI to it. Before setting
 * its targets, it detaches TutorialManager's TryStartHouseEditorSceneTutor from the build panel's
 * OnOpening event.
 */
using UI;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

    public class ContinuePlayTutorial : GUIHelpTutorial
    {
        public ContinuePlayTutorial(int levelId) : base(levelId)
        {
        }
     
        protected override void PrepareTargets()
        {
            BuildPanel buildPanel = HouseEditorSceneManager.instance.GetBuildPanelForTutorial(); 
            // After this, opening the build panel no longer calls TryStartHouseEditorSceneTutor.
            buildPanel.OnOpening -= TutorialManager.Instance.TryStartHouseEditorSceneTutor; 
            PlayButton playButton = HouseEditorSceneManager.instance.GetPlayButtonForTutorial();
            _targetButton = playButton.GetComponent<Button>();
            TutorialUILockController.Instance.AddRestrictedButton(playButton);
            _arrowTarget = _targetButton.gameObject;
            _bubbleText = _locale.text6;

            SetupRightCharDirection();
            base.PrepareTargets();
        }
    }
