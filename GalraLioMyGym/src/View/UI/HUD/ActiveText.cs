/*
 * Each frame, pulls a string from an optional delegate and shows it in a Text found by name,
 * hiding that Text's object whenever the string is null or empty.
 */
namespace GalraLio.MyGym.View.UI.HUD
{
    using UnityEngine;
    using UnityEngine.UI;

    [AddComponentMenu("Kingdom/View/UI/HUD/Active Text")]
    [DisallowMultipleComponent]
    public class ActiveText : MonoBehaviour
    {
        public ActiveTextDelegate textGetter = null;

        protected Text text_;

        protected string timeValue
        {
            set
            {
                if (text_ == null)
                {
                    // The Text is looked up on the first assignment and then cached; if none is
                    // found the value is dropped and the lookup is tried again next frame.
                    text_ = gameObject.GetComponentInSelfOrChild<Text>("ActiveText");
                    if (text_ == null)
                        return;
                }
                text_.text = value;
                text_.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        private void Update()
        {
            timeValue = (textGetter != null) ? textGetter() : string.Empty;
        }
    }
}
