// Stand-in for DOTween (Demigiant, DG.Tweening): the ease types the game uses and their curves.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Linear is 0 here, while DOTween's enum starts with Unset as 0 and lists many more curves, so
    /// numeric values and default(Ease) differ.
    /// </summary>
    public enum Ease
    {
        Linear,
        InCubic,
        OutQuad,
        InOutQuart,
        InOutSine,
        InOutBack
    }

    internal static class EaseCurve
    {
        private const float BackOvershoot = 1.70158f * 1.525f;

        /// <summary>Maps the linear progress t (0..1) onto the eased progress.</summary>
        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InCubic:
                    return t * t * t;
                case Ease.OutQuad:
                    return -t * (t - 2f);
                case Ease.InOutQuart:
                    t *= 2f;
                    if (t < 1f) return 0.5f * t * t * t * t;
                    t -= 2f;
                    return -0.5f * (t * t * t * t - 2f);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InOutBack:
                    t *= 2f;
                    if (t < 1f) return 0.5f * (t * t * ((BackOvershoot + 1f) * t - BackOvershoot));
                    t -= 2f;
                    return 0.5f * (t * t * ((BackOvershoot + 1f) * t + BackOvershoot) + 2f);
                default:
                    return t;
            }
        }
    }
}
