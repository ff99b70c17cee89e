using System;
using System.Diagnostics;

namespace GalraLio.Utils
{
    /// <summary>
    /// Times a using block: started when created, and on Dispose logs the label with the
    /// milliseconds that passed.
    /// </summary>
    public sealed class AutoStopWatch : IDisposable
    {
        private readonly string label;
        private readonly Stopwatch watch = Stopwatch.StartNew();

        public AutoStopWatch(string label)
        {
            this.label = label;
        }

        public void Dispose()
        {
            watch.Stop();
            UnityEngine.Debug.Log($"{label}: {watch.ElapsedMilliseconds} ms");
        }
    }
}
