using System;
using UnityEngine;

namespace _GarmeRel.Scripts.Tutorial
{
    /// <summary>
    /// One tutorial step. Start builds the step's TutorialUtility on the current UI canvas and runs
    /// Init. Complete clears what the step showed, tells TutorialManager and then calls the
    /// completion callback the step was started with (a step may clear it to chain nothing).
    /// </summary>
    public abstract class TutorialStep
    {
        protected readonly int _levelId;

        protected TutorialUtility utility;
        protected Action onComplete;

        private bool _isDone;

        protected TutorialStep(int levelId)
        {
            _levelId = levelId;
        }

        public void Start(Action onComplete)
        {
            this.onComplete = onComplete;
            utility = new TutorialUtility(WindowsManager.Instance.GetCurrentCanvas());

            Debug.LogFormat("Tutorial step {0} started (level {1})", GetType().Name, _levelId);
            Init();
        }

        /// <summary>
        /// Stops the step without saving it and without its completion callback, as when its scene
        /// closes while it is on screen.
        /// </summary>
        public void Abort()
        {
            if (_isDone) return;
            _isDone = true;

            Clear();
            TutorialManager.Instance.OnStepDone(this);
        }

        protected abstract void Init();

        protected abstract void ShowTooltips();

        protected virtual void SaveStep()
        {
            TutorialManager.Instance.SaveStep(this);
        }

        protected virtual void Clear()
        {
            utility.Clear();
        }

        protected void Complete()
        {
            if (_isDone) return;
            _isDone = true;

            Clear();

            // The manager is told first, so a step that the callback starts is not refused as
            // the one still showing.
            Action callback = onComplete;
            onComplete = null;
            TutorialManager.Instance.OnStepDone(this);

            if (callback != null)
            {
                callback();
            }
        }
    }
}
