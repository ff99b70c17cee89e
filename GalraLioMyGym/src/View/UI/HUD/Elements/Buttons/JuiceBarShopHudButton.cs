/*
 * Opens the juice bar shop window through the base window opener. In Start it also listens for
 * NewItemsCountUpdated, the same signal the general shop button uses for its new-items marker.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class JuiceBarShopHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected GameObject newItemsObject;

		#region Injections

		[Inject]
		public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

		#endregion Injections

		#region Overrides

		public override WindowType Type
		{
			get { return new JuiceBarShopWindowType(); }
		}

		protected override void Start()
		{
			base.Start();
			NewItemsCountUpdated.AddListener(OnNewItemsUpdated);
		}

		#endregion Overrides

		#region Methods

		private void OnNewItemsUpdated(int count)
		{
		}

		#endregion Methods
	}
}
