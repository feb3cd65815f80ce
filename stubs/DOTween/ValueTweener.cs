// Stand-in for DOTween (Demigiant, DG.Tweening): the one Tweener behind DOTween.To and the
// shortcut extensions, for any value type with an interpolation.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly Func<T, T, float, T> _interpolate;
        private readonly Func<T> _endAtStart;
        private T _start;
        private T _end;

        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, T end, float duration,
            Func<T, T, float, T> interpolate)
            : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            _interpolate = interpolate;
        }

        /// <summary>The end value is worked out when the tween starts (DOLookAt).</summary>
        internal ValueTweener(DOGetter<T> getter, DOSetter<T> setter, Func<T> endAtStart, float duration,
            Func<T, T, float, T> interpolate)
            : base(duration)
        {
            _getter = getter;
            _setter = setter;
            _endAtStart = endAtStart;
            _interpolate = interpolate;
        }

        internal override void Startup()
        {
            _start = _getter();
            if (_endAtStart != null)
            {
                _end = _endAtStart();
            }
        }

        internal override void Apply(float factor)
        {
            _setter(_interpolate(_start, _end, factor));
        }
    }
}
