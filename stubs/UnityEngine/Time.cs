// Stand-in for the Unity engine (UnityEngine): Time, the frame clock, advanced only by
// UnityEngine.Headless.Engine.Frame(dt) so that a headless run is deterministic.
namespace UnityEngine
{
    public static class Time
    {
        static float s_TimeScale = 1f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            deltaTime = dt * s_TimeScale;
            time += deltaTime;
            unscaledTime += dt;
            realtimeSinceStartup += dt;
            frameCount++;
        }

        /// <summary>Real time passing with no frame (the app in the background).</summary>
        internal static void Pass(float seconds)
        {
            realtimeSinceStartup += seconds;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}
