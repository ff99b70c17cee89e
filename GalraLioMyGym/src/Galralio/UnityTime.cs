/*
 * Implements ITime by forwarding each member directly to UnityEngine.Time, so setting timeScale
 * here writes Unity's own global timeScale.
 */
namespace GalraLio
{
    public class UnityTime : ITime
    {
        public float deltaTime => UnityEngine.Time.deltaTime;

        public float realtimeSinceStartup => UnityEngine.Time.realtimeSinceStartup;

        public int frameCount => UnityEngine.Time.frameCount;

        public float timeScale
        {
            get => UnityEngine.Time.timeScale;
            set => UnityEngine.Time.timeScale = value;
        }

        public float time => UnityEngine.Time.time;
    }
}
