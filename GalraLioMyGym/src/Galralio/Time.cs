/*
 * Static facade that forwards every time query to a replaceable ITime provider, which is Unity's
 * clock by default.
 */
namespace GalraLio
{
    public static class Time
    {

        public static float time => TimeProvider.time;

        public static int frameCount => TimeProvider.frameCount;

        public static float realtimeSinceStartup => TimeProvider.realtimeSinceStartup;

        public static float deltaTime => TimeProvider.deltaTime;

        public static float timeScale
        {
            get => TimeProvider.timeScale;
            set => TimeProvider.timeScale = value;
        }

        /// <summary>
        /// Each property reads this field at call time, so assigning another ITime redirects all
        /// later reads and timeScale writes.
        /// </summary>
        public static ITime TimeProvider = new UnityTime();
    }
}
