/*
 * Presenter base that holds a typed logic object and runs the "buy sportsmen with bucks" prompt.
 * EvaluateSportsmenPurchase prices the list, opens the confirmWithBucks page and attaches its shop
 * and confirm actions. Confirm checks the player profile's CanSpend and routes the cost to
 * onSuccess or onFail. Shop opens the agency buy tab when it is unlocked, or an unlock notice
 * otherwise, and then runs onCancel. When the agency window hides, GoBackToMyView re-shows this
 * presenter's view. Both paths need logic to be a LogicComponent.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.Logic.FacadesBase;
using System;
using UnityEngine;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;

namespace GalraLio.MyGym.Presentation.Base
{
    public class BasePresenter<TLogic> : BasePresenter where TLogic : class
    {
        public TLogic logic;

        public BasePresenter() { }

        /// <summary>
        /// Convenience overload that turns a single type into a one-entry list with count 1.
        /// </summary>
        public void EvaluateSportsmenPurchase(SportsmanType type, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
        {
            var members = new SportsmanCostUnit[1] 
            { 
                new SportsmanCostUnit { sportsmanType = type, count = 1 } 
            };
            EvaluateSportsmenPurchase(members, onSuccess, onFail, onCancel);
        }

        /// <summary>
        /// Empty hook for subclasses; the base does nothing with the argument.
        /// </summary>
        public virtual void Subscribe(TLogic logic)
        {
                
        }

        public void EvaluateSportsmenPurchase(SportsmanCostUnit[] list, Action<Cost> onSuccess, Action<Cost> onFail, Action onCancel)
        {
            // If logic is not a LogicComponent, an error is logged, no page opens and none of the
            // callbacks ever run.
            var facade = logic as LogicComponent;
            if (facade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }
            
            var page = gui.confirmWithBucks;
            var cost = LogicSportsmen.GetSportsmanCost(list);
            // The page is shown with the total price first; its shop and confirm actions are
            // attached right after.
            page.OnNeedSportsmen(list, cost.value);

            // onCancel runs on both branches, after the agency tab or the unlock message has been
            // opened.
            page.OnOpenShop = () =>
            {
                var lvl = facade.sportsmen.agencyAvailable;
                if (lvl.canUse == true)
                {
                    gui.sportsmenAgency.ShowBuyTab();
                    // The listener removes itself in GoBackToMyView, so it runs once per agency
                    // visit.
                    gui.sportsmenAgency.OnHideHandler.AddListener(GoBackToMyView);
                }
                else
                {
                    gui.confirmWnd.OnCustom(Loc.Get("sportAgencyUnlockHeader"), Loc.Get("sportAgencyUnlockLVL", lvl.level), null);
                }
                 
                if (onCancel != null)
                    onCancel();
            };

            page.OnConfirm = () =>
            {
                // Which callback runs depends only on CanSpend; the computed cost is passed to it
                // unchanged.
                if (facade.playerProfile.CanSpend(cost))
                {
                    if (onSuccess != null)
                    {
                        onSuccess(cost);
                    }
                }
                else
                {
                    if (onFail != null)
                    {
                        onFail(cost);
                    }
                }
            };
        }

        /// <summary>
        /// Called when the sportsmen agency hides. It re-shows this presenter's view, but only if
        /// no other window is current when the delayed call runs.
        /// </summary>
        protected virtual void GoBackToMyView()
        {
            var facade = logic as LogicComponent;
            if (facade == null)
            {
                Debug.LogError("IMPOSSIBRU logicFacade == null");
                return;
            }
            
            var view = GetView();
            if (view != null)
            {
                // Unsubscribing here keeps later agency closes from re-showing this view.
                gui.sportsmenAgency.OnHideHandler.RemoveListener(GoBackToMyView);

                facade.DelayedInvoke(() =>
                {
                    if (gui.windows.GetCurrentType() == WindowTypes.None)
                    {
                        view.Show();   
                    }
                });
            }
            else
            {
                Debug.LogError("Can't execute GoBackToMyView(), View() == null, this = " + GetType());
            }
        }

        /// <summary>
        /// Returns null by default, so GoBackToMyView only logs an error unless a subclass supplies
        /// its view.
        /// </summary>
        protected virtual UIBaseView GetView()
        {
            return null;
        }
    }
}
