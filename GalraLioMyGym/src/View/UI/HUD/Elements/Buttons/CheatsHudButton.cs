/*
 * Toggles the debug view from the HUD, hiding this button while that view is open and bringing it
 * back through the view's onHide callback.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.Logic.Core;
	using GalraLio.MyGym.Logic.Rooms.Facade;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;

	public class CheatsHudButton : HudButton
	{
		[SerializeField, EditorAssigned]
		protected GameObject noSaveIndicator;

		protected override bool CanBeEnabled
		{
			get
			{
				// Always false; the button reappears when OnHide calls TryShow(true).
				return false;
			}
		}

		protected override void OnClick()
		{
			base.OnClick();
			DbgView view = Gui.dbgView;
			view.gameObject.SetActive(!view.gameObject.activeSelf);
			// Read after the toggle, so the button hides exactly when the view has just become
			// active.
			this.gameObject.SetActive(!view.gameObject.activeSelf);
			Gui.dbgView.onHide += OnHide;
		}

		private void OnHide()
		{
			TryShow(true);
			Gui.dbgView.onHide -= OnHide;
		}
	}
}
