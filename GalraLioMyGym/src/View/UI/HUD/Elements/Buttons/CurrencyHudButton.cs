/*
 * Opens the Bank window from the HUD with options preset to the currency chosen in the inspector.
 * Before the base opener sends the window request, a click logs an analytics event and invokes the
 * HUD back button's click.
 */
namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
	using JetBrains.Annotations;
	using GalraLio.MyGym.Core.Analytics;
	using GalraLio.MyGym.Logic.Currencies;
	using GalraLio.MyGym.View.UI.Windows;
	using GalraLio.MyGym.View.UI.WindowTypes;
	using UnityEngine;
	using UnityEngine.UI;

	using WindowType = GalraLio.MyGym.View.UI.WindowType;

	public class CurrencyHudButton : HudWindowOpener
	{
		#region Injections

		[Inject]
		public IAnalytics Analytics { get; set; }

		#endregion Injections

		#region Overrides

		[SerializeField, EditorAssigned]
		protected CurrencyType currency;

		public override WindowType Type 
		{
			get { return new Bank(); }
		}

		public CurrencyType Currency
		{
			get { return this.currency; }
		}

		protected override void Start()
		{
			base.Start();
			// Built in Start from the serialized currency; the base OnClick sends these options
			// with a new Bank window type.
			Options = new BankWindowOptions() {Currency = currency};
		}

		protected override void OnClick()
		{
			this.Analytics.DetailedGameEvent("Bank Open", "From", "HUD");
			this.Hud.btnBack.onClick.Invoke();
			base.OnClick();
		}
		#endregion Overrides
	}
}
