/*
 * Sets up the HUD currency button whose Currency matches this step to open the bank window with
 * the given free amount and no internet check, then finishes at once. On exit the same button's
 * options are replaced with the currency only and the internet check turned back on.
 */
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.HUD.Elements.Buttons;
using GalraLio.MyGym.View.UI.Windows;
using HutongGames.PlayMaker;
using System.Linq;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	/// <summary>
	/// Добавить подарок в команатах банка
	/// </summary>
	public class AddGiftToBankStep : TutorialStep
	{
		public CurrencyType Currency;

		public FsmInt FreeAmount;

		private CurrencyHudButton currencyHudButton;

		public override void OnEnter()
		{
			base.OnEnter();
			// First throws if no CurrencyHudButton matches. The button is stored so that OnExit
			// resets the same one.
			this.currencyHudButton = Presenter.gui.hud.GetAll<CurrencyHudButton>().First((CurrencyHudButton button) => button.Currency == this.Currency);
			this.currencyHudButton.Options = new BankWindowOptions
			{
				Currency = this.Currency,
				FreeAmount = this.FreeAmount.Value,
				DoNotCheckInternet = true
			};
			base.Finish();
		}

		public override void OnExit()
		{
			base.OnExit();
			this.currencyHudButton.Options = new BankWindowOptions
			{
				Currency = this.Currency,
				DoNotCheckInternet = false
			};
		}
	}
}
