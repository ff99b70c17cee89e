using System.Collections;
using GalraLio.MyGym.Data.Quests;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Quests
{
    /// <summary>
    /// The view item class for daily main quests.
    /// Provides all needed info (and graphics settings) for the view so the DailyQuestsWindow can deal with the display lists of data.
    /// </summary>
    public class DailyMainQuestViewItem : DailyQuestViewItem
    {
        public float progress
        {
            set
            {
                SetProgress(value);
            }
        }

        private Slider slider;

        public int iterations = 50;

        private void Awake()
        {
            slider = genericView.GetComponent<Slider>("progressSlider");
        }

        public override void SetState(DailyQuestViewItemState newState)
        {
            state = newState;
        }

        private void SetProgress(float newValue)
        {
            // Coroutines cannot run on an inactive object, so the value is set directly instead.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(SetProgressAnimated(newValue));
            }
            else
            {
                slider.value = newValue;
            }
        }

        private IEnumerator SetProgressAnimated(float newValue)
        {
            newValue = Mathf.Clamp(newValue, slider.minValue, slider.maxValue);
            var delta = newValue - slider.value;
            if (delta == 0)
            {
                slider.value = newValue;
                yield break;
            }
            var sign = delta > 0 ? 1 : -1;
            // Steps until the remaining difference reaches zero or changes sign, that is, once the target is
            // reached or passed. Then the value snaps to the target. For example, going from 0.2
            // to 0.7 moves 0.01 per frame, which takes about 50 frames.
            while ((newValue - slider.value) * sign > 0)
            {
                slider.value += delta/50f;
                yield return new WaitForEndOfFrame();
            }
            slider.value = newValue;
        }
    }
}
