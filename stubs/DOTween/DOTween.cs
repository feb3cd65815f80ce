// Stand-in for DOTween (Demigiant, DG.Tweening): the static entry points the game uses.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>An empty sequence; it plays from the next frame.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Tweens a float read and written through the getter and setter.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, endValue, duration, Interpolate.Float);
        }

        /// <summary>Tweens an int read and written through the getter and setter.</summary>
        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new ValueTweener<int>(getter, setter, endValue, duration, Interpolate.Int);
        }

        /// <summary>Kills the running tweens of a target (not those inside a sequence).</summary>
        public static int Kill(object target, bool complete = false)
        {
            int count = 0;
            foreach (Tween tween in TweenManager.WithTarget(target))
            {
                tween.Kill(complete);
                count++;
            }
            return count;
        }
    }
}
