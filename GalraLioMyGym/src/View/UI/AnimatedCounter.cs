using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Number shown in a Text that counts up or down to each new value over a short time
    /// instead of jumping to it.
    /// </summary>
    [DisallowMultipleComponent]
    public class AnimatedCounter : MonoBehaviour
    {
        /// <summary>
        /// Seconds a change takes to count through; zero shows new values at once.
        /// </summary>
        public float duration = 0.5f;

        [SerializeField] private Text text;

        private int target;
        private float shown;
        private float speed;

        public int value
        {
            get { return target; }
            set
            {
                target = value;
                speed = duration > 0f ? Mathf.Abs(target - shown) / duration : 0f;
                if (speed <= 0f)
                {
                    shown = target;
                }
                Refresh();
            }
        }

        private void Awake()
        {
            if (text == null)
            {
                text = GetComponentInChildren<Text>();
            }
        }

        private void Update()
        {
            if (shown == target)
            {
                return;
            }
            float step = speed * Time.deltaTime;
            shown = System.Math.Abs(target - shown) <= step ? target : shown + System.Math.Sign(target - shown) * step;
            Refresh();
        }

        private void Refresh()
        {
            if (text != null)
            {
                text.text = Mathf.RoundToInt(shown).ToString();
            }
        }
    }
}
