using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace _GarmeRel.Scripts.Tutorial
{
    /// <summary>
    /// Tutorial lock of the UI: while restriction mode is on, only the buttons the tutorial named
    /// stay usable. Buttons listen to OnRestrictedModeChange and ask IsRestrictedButton.
    /// </summary>
    public class TutorialUILockController
    {
        private static TutorialUILockController _instance;

        public static TutorialUILockController Instance
        {
            get { return _instance ?? (_instance = new TutorialUILockController()); }
        }

        /// <summary>
        /// Raised with the mode whenever the lock changes, also when another button is let through.
        /// </summary>
        public event Action<bool> OnRestrictedModeChange;

        public bool IsRestrictModeEnabled { get; private set; }

        private readonly List<BaseButton> _allowedButtons = new List<BaseButton>();
        private readonly Dictionary<BaseButton, UnityAction> _unlockOnClick = new Dictionary<BaseButton, UnityAction>();

        /// <summary>
        /// True when the button is one the tutorial lets through.
        /// </summary>
        public bool IsRestrictedButton(BaseButton button)
        {
            return _allowedButtons.Contains(button);
        }

        /// <summary>
        /// Turns restriction mode on with this button let through. Unless lockOtherUi is set, a
        /// click on the button lifts the restriction; with it, the lock stays until
        /// DisableRestrictionMode.
        /// </summary>
        public void AddRestrictedButton(BaseButton button, bool lockOtherUi = false)
        {
            if (!_allowedButtons.Contains(button))
            {
                _allowedButtons.Add(button);
            }

            if (!lockOtherUi && !_unlockOnClick.ContainsKey(button))
            {
                UnityAction unlock = DisableRestrictionMode;
                _unlockOnClick.Add(button, unlock);
                button.AddListener(unlock);
            }

            IsRestrictModeEnabled = true;
            DispatchChange();
        }

        public void DisableRestrictionMode()
        {
            foreach (KeyValuePair<BaseButton, UnityAction> pair in _unlockOnClick)
            {
                if (pair.Key != null)
                {
                    pair.Key.RemoveListener(pair.Value);
                }
            }
            _unlockOnClick.Clear();
            _allowedButtons.Clear();

            IsRestrictModeEnabled = false;
            DispatchChange();
        }

        private void DispatchChange()
        {
            if (OnRestrictedModeChange != null)
            {
                OnRestrictedModeChange(IsRestrictModeEnabled);
            }
        }
    }
}
