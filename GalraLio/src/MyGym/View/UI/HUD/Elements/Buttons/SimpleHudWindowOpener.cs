/*
 * HUD opener whose target window and visibility rules are set in the editor.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	public class SimpleHudWindowOpener : HudWindowOpener
	{
		[SerializeField, JetBrains.Annotations.EditorAssigned]
		protected WindowTypes window;

		[SerializeField, JetBrains.Annotations.EditorAssigned]
		protected bool hiddenOnWindowShow;

		[SerializeField, JetBrains.Annotations.EditorAssigned]
		protected bool visibleInModalMode;

		public override WindowTypes Type
		{
			get { return window; }
		}

		protected override bool CanBeEnabled
		{
			get
			{
				// False only when the HUD is in window mode, hiddenOnWindowShow is set and
				// visibleInModalMode is not; every other combination returns true.
				return visibleInModalMode || !Hud.wndMode || !hiddenOnWindowShow;
			}
		}
	}
}
