// Stand-in for DOTween (Demigiant, DG.Tweening): the list of running tweens, moved once per frame
// of the engine stand-in (UnityEngine.EngineLoop.OnUpdate) by Time.deltaTime. A tween that
// throws is dropped with a warning (safe mode), so one broken tween stops no other.
using System.Collections.Generic;

namespace DG.Tweening
{
    internal static class TweenManager
    {
        private static readonly List<Tween> _active = new List<Tween>();

        internal static void Add(Tween tween)
        {
            // Hooked again each time, as EngineLoop.Reset drops every handler.
            UnityEngine.EngineLoop.OnUpdate -= Update;
            UnityEngine.EngineLoop.OnUpdate += Update;
            _active.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            _active.Remove(tween);
        }

        /// <summary>The running tweens (not those inside a sequence) with this target.</summary>
        internal static List<Tween> WithTarget(object target)
        {
            List<Tween> found = new List<Tween>();
            foreach (Tween tween in _active)
            {
                if (tween.isActive && tween.target != null && ReferenceEquals(tween.target, target))
                {
                    found.Add(tween);
                }
            }
            return found;
        }

        private static void Update()
        {
            float deltaTime = UnityEngine.Time.deltaTime;
            // Tweens made during this frame's callbacks start on the next frame.
            Tween[] running = _active.ToArray();
            foreach (Tween tween in running)
            {
                if (tween.isActive && tween.sequenceParent == null)
                {
                    try
                    {
                        tween.Advance(deltaTime);
                    }
                    catch (System.Exception exception)
                    {
                        // As DOTween's safe mode: a tween whose setter or callback throws is
                        // dropped with a warning, and the other tweens go on.
                        UnityEngine.Debug.LogWarning("DOTween stand-in: a tween threw and was killed: " + exception);
                        tween.isActive = false;
                        Remove(tween);
                    }
                }
            }
        }
    }
}
