// Stand-in for DOTween (Demigiant, DG.Tweening): control of a running tween.
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>
        /// Stops the tween for good (OnKill). With complete it first jumps to the end (OnComplete).
        /// A tween inside a sequence is controlled through the sequence only.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.isActive || t.sequenceParent != null)
            {
                return;
            }
            if (complete)
            {
                t.DoComplete();
            }
            t.DoKill();
        }

        /// <summary>Jumps to the end (OnComplete) and kills the tween; no effect on endless loops.</summary>
        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                t.DoComplete();
            }
        }

        public static bool IsComplete(this Tween t)
        {
            return t != null && t.isComplete;
        }

        /// <summary>Tweens play on their own from the frame after they are made; this only chains.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }

        /// <summary>Seconds the tween lasts, delay excluded; infinite for endless loops.</summary>
        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null)
            {
                return 0f;
            }
            return includeLoops ? t.FullDuration : t.LoopDuration;
        }
    }
}
