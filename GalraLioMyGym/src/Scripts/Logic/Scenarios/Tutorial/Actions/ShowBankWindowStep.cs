/*
 * Dispatches the injected WindowWithOptionsRequest signal to open the bank window for the chosen
 * currency and free amount, with the internet check off. It finishes straight away, without
 * waiting for the window.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using HutongGames.PlayMaker;
using UnityEngine;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
	/// <summary>
	/// Показать окно банка.
	/// </summary>
	public class ShowBankWindowStep : TutorialStep
	{
		public CurrencyType Currency;

		public FsmInt FreeAmount;

		[Inject]
		public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

		public override void OnEnter()
		{
			base.OnEnter();
			this.WindowWithOptionsRequest.Dispatch(new Bank(), new BankWindowOptions
			{
				Currency = this.Currency,
				FreeAmount = this.FreeAmount.Value,
				DoNotCheckInternet = true
			});
			base.Finish();
		}
	}
}
