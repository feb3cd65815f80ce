using System;
using System.Collections.Generic;

namespace _GarmeRel.Scripts.Tutorial
{
    /// <summary>
    /// Tutorial lock of the UI: while restriction mode is on, only the buttons the tutorial step
    /// named stay usable. Buttons listen to OnRestrictedModeChange and ask IsRestrictedButton.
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

        /// <summary>
        /// True when the button is one the tutorial lets through.
        /// </summary>
        public bool IsRestrictedButton(BaseButton button)
        {
            return _allowedButtons.Contains(button);
        }

        /// <summary>
        /// Turns restriction mode on with this button let through. A new step replaces the buttons
        /// of the last one; keepOthers adds this button to them instead.
        /// </summary>
        public void AddRestrictedButton(BaseButton button, bool keepOthers = false)
        {
            if (!keepOthers)
            {
                _allowedButtons.Clear();
            }

            if (!_allowedButtons.Contains(button))
            {
                _allowedButtons.Add(button);
            }

            IsRestrictModeEnabled = true;
            DispatchChange();
        }

        public void DisableRestrictionMode()
        {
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
