using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Shows and hides a UI element through its Animator (bool parameter "Shown") instead of
    /// switching the object on and off; without an Animator the object is switched directly.
    /// </summary>
    [DisallowMultipleComponent]
    public class UIAnimator : MonoBehaviour
    {
        private static readonly int shownParameter = Animator.StringToHash("Shown");

        public bool IsShown { get; private set; }

        public void Show(bool value)
        {
            IsShown = value;
            var animator = GetComponent<Animator>();
            if (animator == null)
            {
                gameObject.SetActive(value);
                return;
            }

            if (value && !gameObject.activeSelf)
            {
                gameObject.SetActive(true);
            }
            animator.SetBool(shownParameter, value);
        }
    }
}
