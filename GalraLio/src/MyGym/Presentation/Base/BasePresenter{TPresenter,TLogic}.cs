/*
 * Presenter base that binds a presenter to its injected logic object and offers shared purchase
 * popups. Start binds events both ways, then hands the presenter to the logic through Prepare;
 * OnDestroy unbinds both ways and tells the logic the presenter is gone. The purchase helpers fill
 * the shared confirm-with-bucks window with a price and set its shop, confirm and cancel
 * callbacks. Opening a shop registers GoBackToMyView, so this presenter's view can reappear once
 * that window hides.
 */
using System;
using System.Collections;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;

namespace GalraLio.MyGym.Presentation.Base
{
	public class BasePresenter<TPresenter, TLogic> : BasePresenter, IPresenter<TLogic, TPresenter>
	    where TPresenter : class, IPresenter<TLogic, TPresenter>
		where TLogic : ILogic<TLogic, TPresenter>
	{
		[Inject]
		public TLogic logic { get; set; }

		public void EvaluateSportsmenPurchase(Data.Person.SportsmanType type, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
		{
			// Wraps one sportsman type as a one-element list with count 1 and uses the list
			// overload, so both overloads share the same pricing and popup.
			Data.Sport.SportsmanCostUnit[] list = new Data.Sport.SportsmanCostUnit[1];
			list[0].sportsmanType = type;
			list[0].count = 1;
			EvaluateSportsmenPurchase(list, onSuccess, onFail, onCancel);
		}

		protected override void Start()
		{
			base.Start();

			// Both directions are bound before Prepare runs, so events raised while the logic
			// prepares can already reach their handlers.
			BridgeBinder.BindHelper.BindEvents(this, logic);
			BridgeBinder.BindHelper.BindEvents(logic, this);
			logic.Prepare(this as TPresenter);
		}

		public virtual void Subscribe(TLogic logic)
		{
			this.logic = logic;
		}

		public virtual void Unsubscribe(TLogic logic)
		{
		}

		protected override void OnDestroy()
		{
			BridgeBinder.BindHelper.UnbindEvents(this, logic);
			BridgeBinder.BindHelper.UnbindEvents(logic, this);
			logic?.OnPresenterDestroyed(this as TPresenter);
			
			base.OnDestroy();
		}

		public void EvaluateSportsmenPurchase(Data.Sport.SportsmanCostUnit[] list, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
		{
			ConfirmWithBucks ui = gui.confirmWithBucks;
			// The cast gives null when the logic is not a LogicComponent. Both purchase helpers
			// then log and return before any window callback is set.
			LogicComponent logicFacade = logic as LogicComponent;

			if (logicFacade == null)
			{
				Debug.LogError("IMPOSSIBRU logicFacade == null");
				return;
			}

			// The cost is computed once. The confirm closure checks the same value that the window
			// shows.
			Cost cost = LogicSportsmen.GetSportsmanCost(list);
			ui.OnNeedSportsmen(list, cost.value);
			// onCancel runs whether the agency opens or its unlock message is shown instead. The
			// unlock message includes the level from the availability result.
			ui.OnOpenShop = () =>
			{
				var skillResult = logicFacade.sportsmen.agencyAvailable;
				if (skillResult.canUse)
				{
					gui.sportsmenAgency.ShowBuyTab();
					gui.sportsmenAgency.OnHideHandler.AddListener(GoBackToMyView);
				}
				else
				{
					gui.confirmWnd.OnCustom(Data.Loc.Get("sportAgencyUnlockHeader"), Data.Loc.Get("sportAgencyUnlockLVL", skillResult.level));
				}

				onCancel?.Invoke();
			};

			ui.OnConfirm = () =>
			{
				// This only checks whether the cost can be spent, and spends nothing. onSuccess
				// receives the cost.
				if (logicFacade.playerProfile.CanSpend(cost, false))
				{
					onSuccess?.Invoke(cost);
				}
				else
				{
					onFail?.Invoke(cost);
				}
			};

		}

		public void BuyCoinsForBucks(Cost cost, MoneyInfo info, Action onSuccess, Action onCancel = null)
		{
			ConfirmWithBucks ui = gui.confirmWithBucks;
			LogicComponent logicFacade = logic as LogicComponent;

			if (logicFacade == null)
			{
				Debug.LogError("IMPOSSIBRU logicFacade == null");
				return;
			}

			// The coin amount is turned into a bucks-only price through CoinsToFitBucks.
			Cost bucksPrice = new Cost() {type = Cost.CostType.BucksOnly, value = Cost.CoinsToFitBucks(cost.value)};

			ui.OnNeedResources2(cost, bucksPrice.value, showTimeBoost: false, showCoins: true);
			ui.OnOpenShop = () =>
			{
				WindowWithOptionsRequestSignal.Dispatch(WindowTypes.BANK, new BankWindowOptions()
				{
					Currency = CurrencyType.Coins
				});

				Core.PersistentCore.instance.Analytics.DetailedGameEvent("Bank Open", "From", "PopUp");

				onCancel?.Invoke();
				gui.xshop.OnHideHandler.AddListener(GoBackToMyView);
			};

			ui.OnConfirm = () =>
			{
				// Coins are added only after the bucks are spent. A failed spend adds nothing and
				// falls through to onCancel.
				if (logicFacade.playerProfile.SpendMoney(bucksPrice, info, false))
				{
					logicFacade.playerProfile.AddCoins(cost.value, new MoneyInfo(info.itemType, "BuyWithBucks"), false, false);
					onSuccess.Invoke();
				}
				else
				{
					onCancel?.Invoke();
				}
			};

			ui.OnCancel = onCancel;
		}

		protected virtual void GoBackToMyView()
		{
			LogicComponent logicFacade = logic as LogicComponent;

			if (logicFacade == null)
			{
				Debug.LogError("IMPOSSIBRU logicFacade == null");
				return;
			}

			var myView = GetView();

			if (myView != null)
			{
				// The listener is removed from this presenter's own view and from the agency and
				// shop windows it was added to.
				myView.OnHideHandler.RemoveListener(GoBackToMyView);
				gui.sportsmenAgency.OnHideHandler.RemoveListener(GoBackToMyView);
				gui.xshop.OnHideHandler.RemoveListener(GoBackToMyView);

				// The view is shown a step later, and only if no window is open by then.
				logicFacade.DelayedInvoke(() =>
				{
					WindowTypes curType = gui.windows.GetCurrentType();
					if (curType != WindowTypes.None)
					{
						return;
					}

					myView.Show();
				});
			}
			else
			{
				Debug.LogError("Can't execute GoBackToMyView(), View() == null, this = " + GetType());
			}
		}

		protected virtual UIBaseView GetView()
		{
			// Subclasses that don't override this make GoBackToMyView log an error instead of
			// showing anything.
			return null;
		}

		public void DelayedInvoke(Action action, float delay = 0)
		{
			StartCoroutine(DelayedInvokeCoroutine(action, delay));
		}

		private IEnumerator DelayedInvokeCoroutine(Action action, float delay)
		{
			// A delay above zero waits that many seconds. Zero or a negative delay waits a single
			// frame.
			if (delay > 0)
			{
				yield return new WaitForSeconds(delay);
			}
			else
			{
				yield return null;
			}

			action?.Invoke();
		}
	}
}
