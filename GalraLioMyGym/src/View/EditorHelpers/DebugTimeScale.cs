/*
 * Keeps inspector-editable hotkeys and time-scale factors for speeding up (5 by default) and
 * slowing down (0.2), with a private Mode enum that names the three states.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.EditorHelpers
{
    public class DebugTimeScale : MonoBehaviour
    {
        public KeyCode keySpeedUp = KeyCode.LeftShift;
        public float timeSpeedUp = 5.0f;
        public KeyCode keySlowDown = KeyCode.LeftAlt;
        public float timeSlowDown = 0.2f;

        private enum Mode
        {
            Normal,
            SpeedUp,
            Slowdown
        };
    }
}
