// Stand-in for DOTween (Demigiant, DG.Tweening): a tween made of tweens placed on one timeline
// (Append after what is there, Insert at a time). The sequence drives its tweens: a tween added
// to it no longer moves on its own. A tween added to a killed sequence stays a tween of its own.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal override float LoopDuration
        {
            get
            {
                float duration = 0f;
                foreach (Tween child in _children)
                {
                    float end = child.sequenceStart + child.delay + ChildLength(child);
                    if (end > duration)
                    {
                        duration = end;
                    }
                }
                return duration;
            }
        }

        /// <summary>Adds a tween at the end of the sequence.</summary>
        public Sequence Append(Tween t)
        {
            return Insert(LoopDuration, t);
        }

        /// <summary>Adds a tween that starts at the given time of the sequence.</summary>
        public Sequence Insert(float atPosition, Tween t)
        {
            if (!isActive || t == null || !t.isActive || t.sequenceParent != null || t == this)
            {
                return this;
            }

            TweenManager.Remove(t);
            t.sequenceParent = this;
            t.sequenceStart = atPosition < 0f ? 0f : atPosition;

            // Kept sorted by start time (stable), so later tweens of one target win.
            int index = _children.Count;
            while (index > 0 && _children[index - 1].sequenceStart > t.sequenceStart)
            {
                index--;
            }
            _children.Insert(index, t);
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void ApplyAt(float position, bool forward)
        {
            // Tweens that were added from a callback of this very step wait for the next one.
            Tween[] children = _children.ToArray();
            foreach (Tween child in children)
            {
                float childStart = child.sequenceStart + child.delay;
                if (position < childStart)
                {
                    continue;
                }
                float local = position - childStart;
                float length = ChildLength(child);
                child.GotoElapsed(local < length ? local : length, forward);
            }
        }

        internal override void OnLoopRestart()
        {
            foreach (Tween child in _children)
            {
                child.ResetProgress();
            }
        }

        internal override void OnKilled()
        {
            foreach (Tween child in _children)
            {
                child.isActive = false;
            }
        }

        /// <summary>A looping-forever tween counts as one loop inside a sequence.</summary>
        private static float ChildLength(Tween child)
        {
            return child.loops < 0 ? child.LoopDuration : child.FullDuration;
        }
    }
}
