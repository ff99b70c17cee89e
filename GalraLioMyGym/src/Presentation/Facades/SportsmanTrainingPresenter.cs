/*
 * Runs the sportsman training window for a selected idle sport equipment item. Selecting such an
 * item stores it, fills the exercise list and shows the view; hiding the view deselects the item,
 * unless a detour to the shop is under way. Choosing an exercise either starts training at once or
 * walks the player through buying a missing sportsman or resource, and then retries the same
 * exercise. Subscriptions to sportsman-type and birth events exist only while the view is shown,
 * and both events refresh the list.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core;
using GalraLio.MyGym.Core.Analytics;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Sport;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Persons.Events;
using GalraLio.MyGym.Logic.PlayerProfile;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Rewards.Types;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Storables;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.Events;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using EventSystem = GalraLio.MyGym.Core.EventSystem;

namespace GalraLio.MyGym.Presentation.Facades {
    [AddComponentMenu("Kingdom/Presentation/Facades/Presentation Sportsman Training")]
    [DisallowMultipleComponent]
    public class SportsmanTrainingPresenter : BasePresenter<SportsmanTrainingPresenter,SportsmanTrainingLogic> {
        
        /// <summary>
        /// Set only for idle sport equipment. It is kept after the view hides, so the window can be
        /// reopened after a shop detour.
        /// </summary>
        private IEquipmentInfo selectedEquipment;
        /// <summary>
        /// Indexed by the exercise index that the view passes back. It is null whenever no
        /// equipment is selected.
        /// </summary>
        private List<SportExercise> currentExercises;
        /// <summary>
        /// Set just before the shop opens, so the hide the shop causes does not deselect the
        /// equipment. It is reset on the next show.
        /// </summary>
        private bool skipDeselectOnViewHide = false;
        
        [Inject] public LogicSportAgency LogicSportAgency { get; set; }
        [Inject] public IPlayerProfileManager PlayerProfile { get; set; }
        [Inject] public LogicSportsmen LogicSportsmen { get; set; }
        [Inject] public IStorage Storage { get; set; }

        private SportsmanTrainingView view => gui.sportsmanTrainingView;
        
        protected override void Awake() {
            base.Awake();
            
            equipmentInteractionProvider.onEquipmentSelected += OnEquipmentSelected;
            equipmentInteractionProvider.onEquipmentDeselected += OnEquipmentDeselected;
            
            // The hide handler removes the static event handlers, so that a closed view is not
            // refreshed.
            view.OnHide_Callback += () => {
                OnViewHidden();
                EventSystem.StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event -= OnSportsmanTypeChangedEvent;
                EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Event -= OnCharacterBirthEvent;
            };
            
            view.onExerciseSelected += OnExerciseSelected;

            // Subscribes, refreshes the view and clears the skip flag each time the view opens.
            view.OnShow_Callback += () => {
                EventSystem.StaticEvent<SportsmanTypeChangedEvent.Delegate, PersonSportsman, SportsmanType>.Event += OnSportsmanTypeChangedEvent;
                EventSystem.StaticEvent<CharacterBirthEvent.Delegate, Person, bool, Destination>.Event += OnCharacterBirthEvent;
                UpdateView();
                skipDeselectOnViewHide = false;
            };
        }

        private void OnCharacterBirthEvent(Person person, bool restored, Destination destination) {
            // Restored characters are ignored; only newly born sportsmen change the counts shown.
            if (person is PersonSportsman && !restored) UpdateView();
        }

        private void OnSportsmanTypeChangedEvent(PersonSportsman personSportsman, SportsmanType sportsmanType) {
            UpdateView();
        }

        private void OnExerciseSelected(int exerciseindex) {
            // An exercise chosen before any equipment or list exists is logged and ignored.
            if (currentExercises == null || selectedEquipment == null) {
                Debug.LogWarningFormat("OnExerciseSelected: currentExercises: {0}, selectedEquipment: {1}", currentExercises != null, selectedEquipment != null);
                return;
            }
            
            SportExercise exercise = currentExercises[exerciseindex];
            bool hasResources = logic.HasResourcesForExercise(exercise);
            if (hasResources) {
                UpdateView();
                // The view closes only when Train reports success. Otherwise it stays open and
                // shows the refreshed data.
                if (logic.Train(exercise, selectedEquipment.id,
                    characterInteractionProvider.selectedCharacterId, false)) view.Hide();
            } else {
                Cost cost;
                // Counts sportsmen of the exercise's trainFrom type that are Entering, Idle or
                // ExerciseComplete; any of these can be used for training.
                int sportsmanCount = LogicSportsmen.GetSportsmanCount(exercise.trainFrom, null, PersonState.Entering, PersonState.Idle, PersonState.ExerciseComplete);
                if (sportsmanCount == 0) {
                    // With no usable sportsman, the player is offered a purchase. The success path
                    // buys one and, on a deferred call, refreshes and re-runs this method with the
                    // same index so that training proceeds. The failure path raises the
                    // not-enough-money event.
                    EvaluateSportsmenPurchase(exercise.trainFrom,sportsmenCost => {
                        if (logic.QuickPurchaseSportsmen(sportsmenCost,exercise)) {
                            DelayedInvoke(()=>
                            {
                                UpdateView();
                                OnExerciseSelected(exerciseindex);
                            }, 0);
                        }
                    }, sportsmenCost => {
                        PlayerProfile.SendNotEnoughMoneyEvent(sportsmenCost.ToItemPrice(), false);
                    }, null); 
                }
                else {
                    int resourceCount = Storage.GetResourcesCount(exercise.needResource);
                    // A prompt appears only when the resource count is zero. If some of the
                    // resource is held but not enough, this returns and nothing is shown.
                    if(resourceCount != 0) return;
                    View.UI.ConfirmWithBucks confirmWindow = gui.confirmWithBucks;
                    // A resources-only cost of one unit, which the confirm window prices in extra
                    // bucks.
                    cost = new Cost {type = Cost.CostType.ResourcesOnly};
                    cost.AddResource(exercise.needResource, 1);
                    confirmWindow.OnNeedResources2(cost.ToItemPrice(), Storage.GetExtraBucksPrice(cost.ToItemPrice()).value, true, false);
                    // Sets the skip flag before the shop hides this view. The one-shot listener
                    // then reopens training after the shop closes.
                    confirmWindow.OnOpenShop = () => {
                        skipDeselectOnViewHide = true;
                        WindowWithOptionsRequest.Dispatch(new WindowTypes.XShop(), new ShopWindowOptions { ShowResource = exercise.needResource });
                        gui.xshop.OnHideHandler.AddListener(ReturnToTrainingAfterShopUltimateHide);
                    };
                    confirmWindow.OnConfirm = () => {
                        int newBucks;
                        // If spending fails the method stops here. On success it grants one unit
                        // and retries the exercise, which then takes the with-resources path if
                        // one unit is enough.
                        if(!PlayerProfile.SpendMoney(cost.ToItemPrice(), new SpendingInfo("SportClub", "Training"), out newBucks, true, false))
                        {
                            return;
                        }

                        Rewarder.GiveReward(new ResourcesReward(exercise.needResource, 1, new SpendingInfo("SportClub", exercise.needResource.ToString()), true));
                        OnExerciseSelected(exerciseindex);
                    };
                }
            }
        }

        private void ReturnToTrainingAfterAgencyHide() {
            // Removes itself first, so it runs once per subscription.
            gui.sportsmenAgency.OnHideHandler.RemoveListener(ReturnToTrainingAfterAgencyHide);
            DelayedInvoke(()=>
            {
                // After a zero-delay deferral, training reopens only if no other window is open
                // and equipment is still selected. The equipment is reselected before the view is
                // shown.
                if(gui.windows.GetCurrentType().IsNot<WindowTypes.NoWindow>()) return;
                if(selectedEquipment != null) {
                    equipmentInteractionProvider.SelectEquipmentRequest(selectedEquipment.id, false);
                    view.Show();
                }
            }, 0);
        }

        protected override void GoBackToMyView() {
            if (selectedEquipment != null) {
                // Reselects the stored equipment before the base class returns to this view.
                equipmentInteractionProvider.SelectEquipmentRequest(selectedEquipment.id, false);
            }
            base.GoBackToMyView();
        }

        protected override UIBaseView GetView() {
            return view;
        }

        private void ReturnToTrainingAfterShopUltimateHide() {
            // Removes itself first, so it runs once per shop visit. The deferred body reopens
            // training only if no other window is open and equipment is still remembered.
            gui.xshop.OnHideHandler.RemoveListener(ReturnToTrainingAfterShopUltimateHide);
            DelayedInvoke(()=>
            {
                if (gui.windows.GetCurrentType().IsNot<WindowTypes.NoWindow>()) return;
                if (selectedEquipment != null)
                {
                    equipmentInteractionProvider.SelectEquipmentRequest(selectedEquipment.id, false);
                    view.Show();
                }
            }, 0);
        }
        
        private void OnViewHidden() {
            // Deselects only when the hide is not part of the shop detour.
            if(selectedEquipment != null && !skipDeselectOnViewHide) {
                equipmentInteractionProvider.DeselectEquipmentIfSelectedRequest(selectedEquipment.id);
            }
        }

        private void OnEquipmentSelected(int id, IEquipmentInfo equipmentInfo) {
            // Any other equipment, or sport equipment that is not idle, is ignored, and the
            // earlier selection is kept.
            if (equipmentInfo.estateType.itemType == GalraLio.MyGym.Data.Estate.EstateType.Subtype.Sport && equipmentInfo.state == Data.Estate.EquipmentState.Idle) {
                selectedEquipment = equipmentInfo;
                UpdateView();
                view.Show();
            }
        }

        private void OnEquipmentDeselected(int id) {
            // Hides only an active view, so a deselection while the window is closed does nothing.
            if(!view.isActiveAndEnabled) return;
            view.Hide();
        }
        
        private void UpdateView() {
            if (selectedEquipment != null) {
                // If the logic returns null, the view is left as it was. Otherwise the header
                // comes from the sportEquipment entry that matches the estate type id, or reads
                // "Unnamed" when none matches.
                currentExercises = logic.GetExercisesForEquip(selectedEquipment.estateType.id);
                if (currentExercises != null) {
                    var trainingEquip = selectedEquipment == null ? null : DataTables.instance.sportEquipment.FirstOrDefault(e => e.Id == selectedEquipment.estateType.id);
                    var trainingData = new SportTrainingViewData(currentExercises, Storage, LogicSportsmen, LogicSportAgency) {
                        headerText = (trainingEquip == null) ? "Unnamed" : Loc.Get(trainingEquip.RoomLocId)
                    };

                    view.FillExercisesFields(trainingData);
                }
            } else currentExercises = null;
        }
    }
}
