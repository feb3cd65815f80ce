// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in with no real store: runs the store's
// answers on the next frame of the engine stand-in (UnityEngine.EngineLoop.OnUpdate), as a real
// store answers asynchronously.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    internal static class NextFrame
    {
        private static List<Action> _queue = new List<Action>();

        internal static void Run(Action action)
        {
            // Hooked again each time, as EngineLoop.Reset drops every handler.
            EngineLoop.OnUpdate -= Update;
            EngineLoop.OnUpdate += Update;
            _queue.Add(action);
        }

        private static void Update()
        {
            if (_queue.Count == 0)
            {
                return;
            }
            // Answers queued by these actions wait for the following frame.
            List<Action> due = _queue;
            _queue = new List<Action>();
            foreach (Action action in due)
            {
                action();
            }
        }
    }
}
