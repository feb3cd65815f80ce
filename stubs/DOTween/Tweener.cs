// Stand-in for DOTween (Demigiant, DG.Tweening): a tween of one value from its start (read when
// the tween starts) to an end value over a duration, shaped by its ease.
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal readonly float duration;

        internal Tweener(float duration)
        {
            this.duration = duration < 0f ? 0f : duration;
        }

        internal override float LoopDuration
        {
            get { return duration; }
        }

        internal override void ApplyAt(float position, bool forward)
        {
            float progress = duration > 0f ? position / duration : 1f;
            Apply(EaseCurve.Evaluate(easeType, progress));
        }

        /// <summary>Writes the value at the eased progress (0 start, 1 end; may overshoot).</summary>
        internal abstract void Apply(float factor);
    }
}
