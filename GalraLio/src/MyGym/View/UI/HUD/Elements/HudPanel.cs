/*
 * Gives HUD panels a start-hidden lifecycle with Show and Hide, which toggle the GameObject's
 * active state. The generic variant pairs the panel with a view model component of type T on the
 * same GameObject and gives that view model a reference back to the panel.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using strange.extensions.mediation.impl;
    using UnityEngine;
    using UnityEngine.UI;

    public abstract class HudPanel : View
    {
        protected HudPanel()
        {
        }

        /// <summary>
        /// Every panel begins hidden after its Start, and only an explicit Show call makes it
        /// visible.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Hide();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }
    }

    public abstract class HudPanelViewModel : View
    {
        protected HudPanelViewModel()
        {
        }

        public HudPanel Panel { get; set; }
    }

    public abstract class HudPanel<T> : HudPanel where T : HudPanelViewModel
    {
        protected T ViewModel;

        protected HudPanel()
        {
        }

        /// <summary>
        /// This runs after the base Start has hidden the panel. It needs a T component on the same
        /// GameObject, because it assigns Panel on the result without a check.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            ViewModel = GetComponent<T>();
            ViewModel.Panel = this;
        }
    }
}
