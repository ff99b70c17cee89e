using System.Runtime.CompilerServices;

namespace GalraLio.MyGym
{
    /// <summary>
    /// Makes a number awaitable as a wait on the main thread (AsyncTools.Task.Delay): a number of
    /// seconds, whole or not. "await 0" goes on at the next frame,
    /// which lets a loop that polls engine state wait without blocking the frame.
    /// </summary>
    public static class AwaitNumberExtension
    {
        public static TaskAwaiter GetAwaiter(this int seconds)
        {
            return AsyncTools.Task.Delay(seconds * 1000).GetAwaiter();
        }

        public static TaskAwaiter GetAwaiter(this float seconds)
        {
            return AsyncTools.Task.Delay((int) (seconds * 1000f)).GetAwaiter();
        }
    }
}
