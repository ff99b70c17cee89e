/*
 * HUD button that toggles the debug view and hides itself while that view is active. It subscribes
 * to the view's onHide so it can react when the view closes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class CheatsHudButton : HudButton
    {
        protected override bool CanBeEnabled
        {
            // Because this is false, HudElement.TryShow always resolves to hidden for this button.
            get { return false; }
        }

        [EditorAssigned, SerializeField]
        protected GameObject noSaveIndicator;

        protected override void OnClick()
        {
            base.OnClick();
            var dbgView = Gui.dbgView;
            dbgView.gameObject.SetActive(!dbgView.gameObject.activeSelf);
            // The button's state is the inverse of the debug view's new state.
            gameObject.SetActive(!dbgView.gameObject.activeSelf);

            Gui.dbgView.onHide += OnHide;
        }

        private void OnHide()
        {
            TryShow(true);
            Gui.dbgView.onHide -= OnHide;
        }
    }
}
