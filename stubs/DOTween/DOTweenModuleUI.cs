// Stand-in for DOTween (Demigiant, DG.Tweening, UI module): the uGUI shortcuts the game calls
// (Graphic colour and alpha, Image fill, RectTransform anchored position and size, LayoutElement
// preferred size). Each tween has the component as its target (for DOKill).
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// uGUI shortcuts, each a tween with its component as target; unlike DOTween's UI module,
    /// DOAnchorPos, DOAnchorPosY and DOPreferredSize take no snapping argument here.
    /// </summary>
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return Make(target, () => target.color.a, a =>
            {
                Color c = target.color;
                c.a = a;
                target.color = c;
            }, endValue, duration, Interpolate.Float);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return Make(target, () => target.color, c => target.color = c, endValue, duration, Interpolate.Color);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return Make(target, () => target.fillAmount, f => target.fillAmount = f,
                Mathf.Clamp01(endValue), duration, Interpolate.Float);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition, v => target.anchoredPosition = v,
                endValue, duration, Interpolate.Vector2);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return Make(target, () => target.anchoredPosition.y, y =>
            {
                Vector2 p = target.anchoredPosition;
                p.y = y;
                target.anchoredPosition = p;
            }, endValue, duration, Interpolate.Float);
        }

        /// <summary>With snapping every step is rounded to whole units.</summary>
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return Make(target, () => target.sizeDelta, v => target.sizeDelta = snapping ? Snap(v) : v,
                endValue, duration, Interpolate.Vector2);
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return Make(target, () => new Vector2(target.preferredWidth, target.preferredHeight), v =>
            {
                target.preferredWidth = v.x;
                target.preferredHeight = v.y;
            }, endValue, duration, Interpolate.Vector2);
        }

        private static Vector2 Snap(Vector2 v)
        {
            return new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
        }

        private static Tweener Make<T>(Component target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, System.Func<T, T, float, T> interpolate)
        {
            Tweener t = new ValueTweener<T>(getter, setter, endValue, duration, interpolate);
            t.target = target;
            return t;
        }
    }
}
