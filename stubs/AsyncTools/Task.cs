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
        /// <summary>Completes on the main thread once the given milliseconds of unscaled time have passed.</summary>
        public static System.Threading.Tasks.Task Delay(int millisecondsDelay)
        {
            return DelayRunner.Add(millisecondsDelay / 1000f);
        }
    }

    internal sealed class DelayRunner : MonoBehaviour
    {
        static readonly List<KeyValuePair<float, TaskCompletionSource<bool>>> waiting = new List<KeyValuePair<float, TaskCompletionSource<bool>>>();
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
            waiting.Add(new KeyValuePair<float, TaskCompletionSource<bool>>(Time.unscaledTime + seconds, tcs));
            return tcs.Task;
        }

        void Update()
        {
            float now = Time.unscaledTime;
            for (int i = 0; i < waiting.Count; i++)
            {
                if (waiting[i].Key > now) continue;
                var tcs = waiting[i].Value;
                waiting.RemoveAt(i--);
                tcs.TrySetResult(true);
            }
        }
    }
}
