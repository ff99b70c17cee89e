/*
 * Drives the sportsman training window: when idle sport equipment is selected it remembers that
 * equipment, fills the view with its exercises and shows it, and when an exercise is picked it
 * either trains or helps the player get what is missing. Missing sportsmen lead to a quick
 * purchase that retries the pick after a delay; a missing resource opens a dialog that buys it
 * with bucks or opens the shop. While shown, the view refreshes on sportsman type changes and new
 * sportsmen; hiding it unsubscribes and deselects the equipment unless the shop was opened from
 * here.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.Events;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.NonSceneLink;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.Presentation.Facades
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsman Training")]
    public class SportsmanTrainingPresenter : BasePresenter<SportsmanTrainingPresenter, SportsmanTrainingLogic>
    {
        private SportsmanTrainingView view => gui.sportsmanTrainingView;

        /// <summary>
        /// Set only when idle sport equipment is selected and never cleared in this class, so it
        /// keeps the last valid pick after deselection.
        /// </summary>
        private IEquipmentInfo selectedEquipment;
        /// <summary>
        /// Exercises last sent to the view, in the order the view's exercise index refers to; null
        /// when no equipment is selected or the logic returned none.
        /// </summary>
        private List<SportExercise> currentExercises;

        /// <summary>
        /// Set when the shop is opened from the resource dialog so that the following hide keeps
        /// the equipment selected for the return trip; reset on every show.
        /// </summary>
        private bool skipDeselectOnViewHide;

        protected override void Awake()
        {
            base.Awake();

            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;

            // The static events are subscribed on show and removed on hide, so these refreshes
            // happen only while the window is visible.
            view.OnHide_Callback += () =>
            {
                OnViewHidden();
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -=
                    OnSportsmanTypeChangedEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event -=
                    OnCharacterBirthEvent;
            };
            view.onExerciseSelected += OnExerciseSelected;
            view.OnShow_Callback += () =>
            {
                StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event +=
                    OnSportsmanTypeChangedEvent;
                StaticEvent<CharacterBirthEvent.Delegate, Person, bool, CharacterDestination>.Event +=
                    OnCharacterBirthEvent;

                UpdateView();
                skipDeselectOnViewHide = false;
            };
        }

        private void OnCharacterBirthEvent(Person person, bool restored, CharacterDestination destination)
        {
            // Only new sportsmen trigger a refresh; restored ones and other persons do not.
            if (person is PersonSportsman && !restored)
            {
                UpdateView();
            }
        }

        private void OnSportsmanTypeChangedEvent(PersonSportsman personSportsman, SportsmanType sportsmanType)
        {
            UpdateView();
        }

        private void OnExerciseSelected(int exerciseindex)
        {
            // A pick that arrives with no exercises or equipment known is only logged.
            if (currentExercises == null || selectedEquipment == null)
            {
                Debug.LogWarningFormat($"OnExerciseSelected: currentExercises: {currentExercises != null}, selectedEquipment: {selectedEquipment != null}");
                return;
            }

            // The index must match the list passed to the view in the last refresh.
            var exercise = currentExercises[exerciseindex];

            bool hasResources = logic.HasResourcesForExercise(exercise);
            if (hasResources)
            {
                UpdateView();

                // The view closes only when training starts; otherwise it stays open.
                if (logic.Train(exercise, selectedEquipment.id, characterInteractionProvider.selectedCharacterId, false))
                {
                    view.Hide();
                }
            }
            else
            {
                // Counts sportsmen of the exercise's trainFrom type that are entering, idle or
                // have completed an exercise.
                int countHaveSportsmen = logic.sportsmanManager.GetSportsmanCount(exercise.trainFrom, null, PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete);
                if (countHaveSportsmen == 0)
                {
                    // The first callback tries a quick purchase and, on success, retries this same
                    // pick after a delay; the second sends a not-enough-money event shown to the
                    // user.
                    EvaluateSportsmenPurchase(exercise.trainFrom, sportsmenCost =>
                    {
                        if (logic.QuickPurchaseSportsmen(sportsmenCost, exercise))
                        {
                            // The retry refreshes first so the exercise list is rebuilt, then
                            // re-enters this method with the same index.
                            DelayedInvoke(() =>
                            {
                                UpdateView();
                                OnExerciseSelected(exerciseindex);
                            });
                        }
                    }, sportsmenCost =>
                    {
                        logic.playerProfile.SendNotEnoughMoneyEvent(sportsmenCost, showToUser: true);
                    });
                    // Returning here keeps the resource check from running while sportsmen are
                    // missing.
                    return;
                }

                // A dialog opens only when the stock of the needed resource is zero; if some stock
                // exists but resources are still short, nothing happens.
                int countHaveResource = logic.storage.GetResourcesCount(exercise.needResource);
                if (countHaveResource == 0)
                {
                    var confirmDialog = gui.confirmWithBucks;

                    // Prices exactly one unit of the needed resource in bucks.
                    var cost = new Cost {type = Cost.CostType.ResourcesOnly};
                    cost.AddResource(exercise.needResource, 1);
					var bucksPrice = logic.storage.GetExtraBucksPrice(cost);
                    confirmDialog.OnNeedResources2(cost, bucksPrice.value, true);

                    // The skip flag is set before the shop opens so the hide of this view does not
                    // deselect the equipment; the shop's hide listener then brings the player
                    // back.
                    confirmDialog.OnOpenShop = () =>
                    {
                        skipDeselectOnViewHide = true;

                        var windowOptions = new ShopWindowOptions();
                        windowOptions.ShowResource = exercise.needResource;
                        WindowWithOptionsRequestSignal.Dispatch(WindowTypes.XShop, windowOptions);

                        gui.xshop.OnHideHandler.AddListener(ReturnToTrainingAfterShopUltimateHide);
                    };

                    // Spends the cost, adds one unit of the resource and re-runs the pick; if
                    // spending fails it stops with nothing added.
                    confirmDialog.OnConfirm = () =>
                    {
                        if (!logic.playerProfile.SpendMoney(cost, new MoneyInfo("SportClub", "Training")))
                            return;

                        logic.playerProfile.AddResource(exercise.needResource, 1, new MoneyInfo("SportClub", exercise.needResource.ToString()));
                        OnExerciseSelected(exerciseindex);
                    };
                }
            }
        }

        private void ReturnToTrainingAfterAgencyHide()
        {
            // Removes itself first so it runs once per subscription; after a delay it reselects
            // the equipment and reopens the view only if the management window is current.
            gui.sportsmenAgency.OnHideHandler.RemoveListener(ReturnToTrainingAfterAgencyHide);

            DelayedInvoke(() =>
            {
                if (gui.windows.GetCurrentType() != WindowTypes.Management)
                    return;

                if (selectedEquipment != null)
                {
                    logic.SelectEquip(selectedEquipment.id);
                    view.Show();
                }
            });
        }

        protected override void GoBackToMyView()
        {
            if (selectedEquipment != null)
            {
                // Reselects the remembered equipment before the base class returns to this view.
                logic.SelectEquip(selectedEquipment.id);
            }
            base.GoBackToMyView();
        }

        protected override UIBaseView GetView()
        {
            return view;
        }

        private void ReturnToTrainingAfterShopUltimateHide()
        {
            // Same one-shot return as for the agency, driven by the shop hide listener added when
            // the shop was opened from the resource dialog.
            gui.xshop.OnHideHandler.RemoveListener(ReturnToTrainingAfterShopUltimateHide);

            DelayedInvoke(() =>
            {
                if (gui.windows.GetCurrentType() != WindowTypes.Management)
                    return;

                if (selectedEquipment != null)
                {
                    logic.SelectEquip(selectedEquipment.id);
                    view.Show();
                }
            });
        }

        private void OnViewHidden()
        {
            // Deselection is requested only when equipment is known and the shop was not opened
            // from here.
            if (selectedEquipment != null && !skipDeselectOnViewHide)
            {
                equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedEquipment.id);
            }
        }

        private void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo)
        {
            // Only idle sport equipment opens the window; any other selection is ignored and
            // leaves the previous selection in place.
            bool isValid = equipmentInfo.estateType.itemType == EstateType.Subtype.Sport && equipmentInfo.state == EquipmentState.Idle;
            if (isValid)
            {
                selectedEquipment = equipmentInfo;
                UpdateView();
                view.Show();
            }
        }

        private void OnEquipmentDeselected(int id)
        {
            // Deselection while the view is closed does nothing; hiding an open view runs its hide
            // callback.
            if (!view.isActiveAndEnabled)
                return;

            view.Hide();
        }

        private void UpdateView()
        {
            if (selectedEquipment != null)
            {
                currentExercises = logic.GetExercisesForEquip(selectedEquipment.estateType.id);
                if (currentExercises != null)
                {
                    // The header text comes from the sport equipment entry whose id matches the
                    // equipment type, and falls back to Unnamed when no entry matches.
                    var sportEquipData = selectedEquipment != null
                        ? DataTables.instance.sportEquipment.FirstOrDefault(e => e.id == selectedEquipment.estateType.id)
                        : null;

                    var viewData = new SportTrainingViewData(currentExercises, logic.storage, logic.sportsmanManager, logic.sportAgencyLogic)
                    {
                        headerText = sportEquipData != null ? Loc.Get(sportEquipData.sportEquipRoomLocId) : "Unnamed"
                    };

                    view.FillExercisesFields(viewData);
                }
            }
            else
            {
                // With no equipment the list is cleared, so a later exercise pick only logs.
                currentExercises = null;
            }
        }
    }
}
