using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    /// <summary>
    /// HUD hint button that pops up by itself when something worth the player's attention
    /// happens (a subclass decides when) and does the matching action on click. The hint starts
    /// hidden; a click hides it again after the action.
    /// </summary>
    public abstract class SmartHintButton : strange.extensions.mediation.impl.View
    {
        /// <summary>
        /// What is shown and hidden; the first child when left unassigned.
        /// </summary>
        [SerializeField] private GameObject hintRoot;

        private Button button;

        public bool IsShown { get; private set; }

        protected abstract void Init();

        protected abstract void Subscribe();

        protected abstract void Unsubscribe();

        public abstract void OnClick();

        protected override void Start()
        {
            base.Start();
            if (hintRoot == null && transform.childCount > 0)
            {
                hintRoot = transform.GetChild(0).gameObject;
            }

            button = GetComponentInChildren<Button>(true);
            if (button != null)
            {
                button.onClick.AddListener(OnButtonClick);
            }

            SetShown(false);
            Subscribe();
        }

        protected override void OnDestroy()
        {
            Unsubscribe();
            if (button != null)
            {
                button.onClick.RemoveListener(OnButtonClick);
            }
            base.OnDestroy();
        }

        protected void TryShow()
        {
            // The hint shows what the subclass holds when it is shown.
            Init();
            if (!IsShown)
            {
                SetShown(true);
            }
        }

        protected void TryHide()
        {
            if (IsShown)
            {
                SetShown(false);
            }
        }

        private void OnButtonClick()
        {
            OnClick();
            TryHide();
        }

        private void SetShown(bool shown)
        {
            IsShown = shown;
            if (hintRoot != null)
            {
                hintRoot.SetActive(shown);
            }
        }
    }
}
