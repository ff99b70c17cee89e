// Stand-in for the AsyncTools helpers (namespace AsyncTools): Task.Delay measured on the engine's
// frames (unscaled time), completing on the main thread from a hidden runner object, so code that
// awaits it goes on where it touches engine objects.
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace AsyncTools
{
    public static class Task
    {
        /// <summary>Completes on the main thread once the given milliseconds of unscaled time have passed (on the next frame at the earliest).</summary>
        public static System.Threading.Tasks.Task Delay(int millisecondsDelay)
        {
            return DelayRunner.Add(millisecondsDelay / 1000f);
        }
    }

    internal sealed class DelayRunner : MonoBehaviour
    {
        struct Waiter { public float due; public int frame; public TaskCompletionSource<bool> done; }

        static readonly List<Waiter> waiting = new List<Waiter>();
        static DelayRunner instance;

        internal static System.Threading.Tasks.Task Add(float seconds)
        {
            if (instance == null)
            {
                var go = new GameObject("AsyncTools Delays");
                go.hideFlags = HideFlags.HideAndDontSave;
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DelayRunner>();
            }
            var tcs = new TaskCompletionSource<bool>();
            lock (waiting) waiting.Add(new Waiter { due = Time.unscaledTime + seconds, frame = Time.frameCount, done = tcs });
            return tcs.Task;
        }

        // A delay ends at the earliest on the frame after it was asked for, so "await 0" in a loop
        // waits a frame each time; delays asked for while this runs wait for a later frame.
        void Update()
        {
            float now = Time.unscaledTime;
            int frame = Time.frameCount;
            List<Waiter> due;
            lock (waiting)
            {
                due = waiting.FindAll(w => w.due <= now && w.frame < frame);
                waiting.RemoveAll(w => w.due <= now && w.frame < frame);
            }
            foreach (var w in due) w.done.TrySetResult(true);
        }
    }
}
