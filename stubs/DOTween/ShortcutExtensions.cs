// Stand-in for DOTween (Demigiant, DG.Tweening): the Transform and Component shortcuts the game
// calls. Each tween has the transform as its target (for DOKill).
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Transform shortcuts built as tweens with the transform as target; unlike DOTween, the move
    /// and scale ones take no snapping argument.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = x;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.position.y, y =>
            {
                Vector3 p = target.position;
                p.y = y;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localPosition, v => target.localPosition = v, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localPosition.y, y =>
            {
                Vector3 p = target.localPosition;
                p.y = y;
                target.localPosition = p;
            }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                s.x = x;
                target.localScale = s;
            }, endValue, duration);
        }

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
        {
            Tweener t = new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q,
                endValue, duration, Interpolate.Quaternion);
            t.target = target;
            return t;
        }

        /// <summary>Turns the transform's forward axis towards a world position (read at the start).</summary>
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            // No axis constraint or up vector can be passed here; DOTween's DOLookAt takes both,
            // while this always uses Vector3.up.
            Tweener t = new ValueTweener<Quaternion>(() => target.rotation, q => target.rotation = q, () =>
            {
                Vector3 direction = towards - target.position;
                return direction == Vector3.zero ? target.rotation : Quaternion.LookRotation(direction, Vector3.up);
            }, duration, Interpolate.Quaternion);
            t.target = target;
            return t;
        }

        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear)
        {
            // DOTween's DOPath also takes a path mode, resolution and gizmo colour, and keeps an
            // even speed along the curve; this stub times segments by the straight distance
            // between waypoints.
            return new PathTweener(target, path, duration, pathType);
        }

        /// <summary>Kills the running tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        private static Tweener Make(Transform target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter,
            Vector3 endValue, float duration)
        {
            Tweener t = new ValueTweener<Vector3>(getter, setter, endValue, duration, Interpolate.Vector3);
            t.target = target;
            return t;
        }

        private static Tweener Make(Transform target, Core.DOGetter<float> getter, Core.DOSetter<float> setter,
            float endValue, float duration)
        {
            Tweener t = new ValueTweener<float>(getter, setter, endValue, duration, Interpolate.Float);
            t.target = target;
            return t;
        }
    }
}
