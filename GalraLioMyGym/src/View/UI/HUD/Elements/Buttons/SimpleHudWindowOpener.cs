/*
 * A window opener configured in the inspector: the window type is picked by type name and a new
 * instance is created on each read of Type. Two flags decide when the button may be enabled.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.Shared.Utils;
	using UnityEngine;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class SimpleHudWindowOpener : HudWindowOpener
	{
		[SerializeField]
		[TypeSelect(typeof(WindowType))]
		private string windowType;

		[SerializeField, EditorAssigned]
		protected bool hiddenOnWindowShow;

		[SerializeField, EditorAssigned]
		protected bool visibleInModalMode;

		#region Overrides

		public override WindowType Type
		{
			get { return TypeHelper.CreateInstanceOf<WindowType>(windowType); }
		}

		protected override bool CanBeEnabled
		{
			get
			{
				// False only when hiddenOnWindowShow is set, visibleInModalMode is not, and the
				// HUD is in window mode.
				return
					!(!this.visibleInModalMode && Hud.wndMode) ||
					!this.hiddenOnWindowShow;
			}
		}
		#endregion Overrides
	}
}
