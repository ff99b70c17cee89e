/*
 * Opens the shop window from the HUD and shows the newItemsObject marker while
 * NewItemsCountUpdated reports more than zero new items. The listener is added in Start and
 * removed in OnDestroy.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Strange.Signals;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;
	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class ShopHudButton : HudWindowOpener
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
			get { return new XShop(); }
		}

		protected override void Start()
		{
			base.Start();
			NewItemsCountUpdated.AddListener(OnNewItemsUpdated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The listener is removed only when the signal was injected.
			if (NewItemsCountUpdated != null)
			{
				NewItemsCountUpdated.RemoveListener(OnNewItemsUpdated);
			}
		}

		#endregion Overrides

		#region Methods

		private void OnNewItemsUpdated(int count)
		{
			// A count of zero or less hides the marker.
			this.newItemsObject.SetActive(count > 0);
		}

		#endregion Methods
	}
}
