/*
 * Runs the tutorial step that points the player at the battle button. PrepareTargets puts the
 * player's battle controller into tutorial battle mode and subscribes to its battle-end event. It
 * then forces the battle panel to show and registers the panel's button with the UI lock
 * controller. Next it sets the arrow target and bubble text, and only then hands over to the base
 * class. When a battle ends the handler unsubscribes and hides the tooltip. Clear undoes the
 * subscription, the panel flag and the restriction mode.
 */
using UnityEngine.UI;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign.Battles;
using _GarmeRel.Scripts.Tutorial;

    public class BattleButtonTutorial : GUIHelpTutorial
    {
        private BattlePanel _battlePanel;
        private PlayerBattleController _battleController;

        public BattleButtonTutorial(int levelId) : base(levelId)
        {
        }
       
        protected override void Init()
        {
            // onComplete is cleared before base.Init runs, so any completion callback assigned
            // earlier is dropped for this step.
            onComplete = null;
            
            base.Init();
        }

        protected override void PrepareTargets()
        {
            _battleController = Player.Instance.Battles;
            _battleController.SetTutorialBattle();
            // The handler is removed both in OnBattleEnded and in Clear. Removing a C# event
            // handler that is no longer attached has no effect, so either path may run first.
            _battleController.OnBattleEnded += OnBattleEnded;
            
            TutorialManager.Instance.needShowBattlePanel = true;
            HouseEditorSceneManager.instance.ShowBattlePanelForTutorial();
          
            // The panel reference is kept because PlaceTargetsOnTopLayer and ResetTargetsPlace
            // move the whole panel, not just its button.
            _battlePanel = HouseEditorSceneManager.instance.GetBattleButtonForTutorial();

            BaseButton button = _battlePanel.GetComponentInChildren<BaseButton>();
         
            TutorialUILockController.Instance.AddRestrictedButton(button, true);

            _targetButton = button.GetComponent<Button>();
            _arrowTarget = _targetButton.gameObject;
            _bubbleText = _locale.text7;

            SetupRightCharDirection();
            base.PrepareTargets();
        }

        private void OnBattleEnded(BattleData battle)
        {
            _battleController.OnBattleEnded -= OnBattleEnded;
            HideTooltip();
        }

        protected override void PlaceTargetsOnTopLayer()
        {
            // The original parent is stored before reparenting so ResetTargetsPlace can put the
            // panel back.
            _targetDefaultParent = _battlePanel.gameObject.transform.parent;
            utility.PlaceOnTopLayer(_battlePanel.gameObject.transform, false);
        }

        protected override void ResetTargetsPlace()
        {
            // Both checks are needed because this can run when PlaceTargetsOnTopLayer never stored
            // a parent or the panel was never found.
            if (_targetDefaultParent != null && _battlePanel != null)
            {
                _battlePanel.gameObject.transform.SetParent(_targetDefaultParent);
            }
        }

        protected override void Clear()
        {
            _battleController.OnBattleEnded -= OnBattleEnded;
            TutorialManager.Instance.needShowBattlePanel = false;
            TutorialUILockController.Instance.DisableRestrictionMode();
            base.Clear();
        }

        /// <summary>
        /// Left empty on purpose: this step stores no progress of its own.
        /// </summary>
        protected override void SaveStep()
        {         
        }
    }
