/*
 * Shows a short text message by fading its CanvasGroup in, waiting showTime seconds, and fading it
 * out. Only one message is shown at a time.
 */
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    [RequireComponent(typeof(CanvasGroup))]
	public class QuickMessagePanel : MonoBehaviour
	{
		[UsedImplicitly]
        [SerializeField, EditorAssigned] private Text text;
        [UsedImplicitly]
        [SerializeField, EditorAssigned, Range(1f, 5f)] private float showTime = 3f;

        /// <summary>
        /// This is set on Show and cleared only once the fade-out finishes, so new messages are
        /// dropped until then.
        /// </summary>
        private bool isActive;
        /// <summary>
        /// This flag stops the delayed fade from touching a destroyed object.
        /// </summary>
        private bool isDisposed;

        [Binding]
        public void Show(string message)
        {
            if (isActive)
            {
                return;
            }

            isActive = true;
            text.text = message;
            var cg = GetComponent<CanvasGroup>();
            cg.FadeIn(0.2f);
            // The delay is measured from the start of the 0.2 s fade-in.
            DOVirtual.DelayedCall(showTime, () =>
            {
                if (isDisposed) { return; }
                cg.FadeOut(0.2f).OnComplete(()=>isActive = false);
            });
        }
        
        private void OnDestroy()
        {
            isDisposed = true;
        }
    }
}
