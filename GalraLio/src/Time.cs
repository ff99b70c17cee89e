/*
 * Static time facade whose properties read TimeProvider on every access, so code can read time
 * through GalraLio.Time instead of UnityEngine.Time; setting timeScale writes through to the
 * provider.
 */
namespace GalraLio
{
    public static class Time
    {
        /// <summary>
        /// Swapping TimeProvider changes what every caller of GalraLio.Time reads.
        /// </summary>
        public static ITime TimeProvider = new UnityTime();

        public static float time => TimeProvider.time;

        public static int frameCount => TimeProvider.frameCount;

        public static float realtimeSinceStartup => TimeProvider.realtimeSinceStartup;

        public static float deltaTime => TimeProvider.deltaTime;

        public static float timeScale
        {
            get => TimeProvider.timeScale;
            set => TimeProvider.timeScale = value;
        }
    }
}
