/*
 * Opens the shop window from the HUD and shows a new-items marker while the injected count signal
 * reports more than zero items. The listener is added in Start and removed in OnDestroy.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	public class ShopHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected GameObject newItemsObject;

		[Inject]
		public NewItemsCountUpdated NewItemsCountUpdated { get; set; }

		public override WindowTypes Type
		{
			get { return WindowTypes.XShop; }
		}

		protected override void Start()
		{
			base.Start();
			NewItemsCountUpdated.AddListener(OnNewItemsUpdated);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (NewItemsCountUpdated != null)
			{
				NewItemsCountUpdated.RemoveListener(OnNewItemsUpdated);
			}
		}

		private void OnNewItemsUpdated(int count)
		{
			// Zero or negative counts hide the marker.
			newItemsObject.SetActive(count > 0);
		}
	}
}
