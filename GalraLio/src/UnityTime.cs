/*
 * ITime implementation that passes each property, including writes to timeScale, straight to
 * UnityEngine.Time, fully qualified because GalraLio.Time would otherwise shadow it here.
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
