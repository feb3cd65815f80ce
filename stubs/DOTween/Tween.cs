// Stand-in for DOTween (Demigiant, DG.Tweening): the base of every tween and sequence. A tween
// starts on the first frame after it is made (after its delay, where start values are read), moves
// with the engine stand-in's frames (TweenManager), runs its loops, calls OnComplete when it ends
// and is then killed (OnKill). A tween added to a sequence is driven by that sequence only.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool isActive = true;
        internal bool isStarted;
        internal bool isComplete;
        internal Sequence sequenceParent;
        /// <summary>Position inside the parent sequence (without this tween's own delay).</summary>
        internal float sequenceStart;

        /// <summary>Time moved so far, loops included, delay excluded.</summary>
        internal float elapsed;

        private float _delayElapsed;
        private int _loopIndex;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        /// <summary>Length of one loop in seconds, delay excluded.</summary>
        internal abstract float LoopDuration { get; }

        /// <summary>All loops, delay excluded; infinite with loops -1.</summary>
        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : LoopDuration * loops; }
        }

        /// <summary>Reads the start values; called once, when the tween first moves.</summary>
        internal abstract void Startup();

        /// <summary>Puts the tween at a position (0..LoopDuration) of one loop.</summary>
        internal abstract void ApplyAt(float position, bool forward);

        /// <summary>Called when a new loop begins.</summary>
        internal virtual void OnLoopRestart()
        {
        }

        /// <summary>One frame of a tween that is not inside a sequence.</summary>
        internal void Advance(float deltaTime)
        {
            if (!isActive)
            {
                return;
            }

            if (_delayElapsed < delay)
            {
                _delayElapsed += deltaTime;
                if (_delayElapsed < delay)
                {
                    return;
                }
                deltaTime = _delayElapsed - delay;
                _delayElapsed = delay;
            }

            GotoElapsed(elapsed + deltaTime, true);

            if (isActive && isComplete)
            {
                DoKill();
            }
        }

        /// <summary>
        /// Moves to a time (loops included, delay excluded). OnComplete is called when the last
        /// loop ends while moving forwards.
        /// </summary>
        internal void GotoElapsed(float total, bool forward)
        {
            // A tween whose Unity target was destroyed is dropped (DOTween's safe mode); inside a
            // sequence it is skipped.
            UnityEngine.Object unityTarget = target as UnityEngine.Object;
            if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
            {
                if (sequenceParent == null)
                {
                    DoKill();
                }
                return;
            }

            if (!isStarted)
            {
                isStarted = true;
                Startup();
            }

            elapsed = total;
            float loopDuration = LoopDuration;

            if (loops >= 0 && total >= loopDuration * loops)
            {
                int last = Math.Max(loops - 1, 0);
                if (_loopIndex < last)
                {
                    ApplyAt(LoopEnd(_loopIndex, loopDuration), IsForwardLoop(_loopIndex));
                    _loopIndex = last;
                    OnLoopRestart();
                }
                ApplyAt(LoopEnd(last, loopDuration), IsForwardLoop(last));
                if (!isActive)
                {
                    return;
                }
                if (!isComplete)
                {
                    isComplete = true;
                    if (forward && onComplete != null)
                    {
                        onComplete();
                    }
                }
                return;
            }

            if (loopDuration <= 0f)
            {
                ApplyAt(0f, true);
                return;
            }

            int loop = (int)(total / loopDuration);
            if (loop > _loopIndex)
            {
                ApplyAt(LoopEnd(_loopIndex, loopDuration), IsForwardLoop(_loopIndex));
                _loopIndex = loop;
                OnLoopRestart();
            }

            float inLoop = total - loop * loopDuration;
            bool forwardLoop = IsForwardLoop(loop);
            ApplyAt(forwardLoop ? inLoop : loopDuration - inLoop, forwardLoop && forward);
        }

        /// <summary>Back to the first loop, not complete (a parent sequence starts a new loop).</summary>
        internal void ResetProgress()
        {
            isComplete = false;
            elapsed = 0f;
            _loopIndex = 0;
            OnLoopRestart();
        }

        /// <summary>Jumps to the end of the last loop (OnComplete) and kills the tween.</summary>
        internal void DoComplete()
        {
            if (!isActive || isComplete || loops < 0 || sequenceParent != null)
            {
                return;
            }

            _delayElapsed = delay;
            GotoElapsed(FullDuration, true);
            if (isActive)
            {
                DoKill();
            }
        }

        internal void DoKill()
        {
            if (!isActive)
            {
                return;
            }

            isActive = false;
            TweenManager.Remove(this);
            OnKilled();
            if (onKill != null)
            {
                onKill();
            }
        }

        internal virtual void OnKilled()
        {
        }

        private bool IsForwardLoop(int loopIndex)
        {
            return loopType != LoopType.Yoyo || loopIndex % 2 == 0;
        }

        private float LoopEnd(int loopIndex, float loopDuration)
        {
            return IsForwardLoop(loopIndex) ? loopDuration : 0f;
        }
    }
}
