/*
 * Base panels that hide themselves when they start and are shown or hidden by toggling their
 * GameObject. The generic variant then finds its view model component of type T on the same
 * GameObject and gives it a back-reference to the panel.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    using Core.Network;
    using Core.Network.Friends;
    using Core.Social;
    using Core.Strange.Signals;
    using Logic.Core;
    using Logic.PlayerProfile.Facade;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityWeld.Binding;

    public abstract class HudPanel : strange.extensions.mediation.impl.View
    {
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

    public abstract class HudPanel<T> : HudPanel where T : HudPanelViewModel
    {
        protected T ViewModel;

        protected override void Start()
        {
            base.Start();
            // A T component must exist on this GameObject, since the result is used without a
            // check.
            ViewModel = GetComponent<T>();
            ViewModel.Panel = this;
        }
    }
}
