/*
 * Opens the bank window from the HUD for an editor-chosen currency. Before the base opener runs,
 * it logs an analytics event and presses the HUD back button.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	public class CurrencyHudButton : HudWindowOpener
	{
		[SerializeField, EditorAssigned]
		protected CurrencyType currency;

		public override WindowTypes Type
		{
			get { return WindowTypes.Bank; }
		}

		protected override void OnClick()
		{
			Options = new BankWindowOptions {Currency = currency};

			Core.PersistentCore.instance.Analytics.DetailedGameEvent("Bank Open", "From", "HUD");

			//Hiding unimportant UI
			Hud.btnBack.onClick.Invoke();

			base.OnClick();
		}
	}
}
