/*
 * Controls access to the sport agency feature through an overhead icon above the tagged sport
 * agency object and a click handler. A click either opens the agency view or explains why the
 * feature is locked. PrepareClickHandler finds the tagged object and its "icon_attachment" child,
 * builds the icon there and subscribes to level-ups and room size changes. Each of those events
 * rechecks whether the icon should be visible, and clicks from the object and from the icon pass
 * the same checks.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.Presentation.Openers {
    public class SportAgencyOpener : FeatureOpener {
        public static readonly string sportAgencyTag = "SportAgency";
        private static readonly string iconAttachmentObjectName = "icon_attachment";

        public Holder overheadIcon;

        [Inject] public LogicSportAgency LogicSportAgency { get; set; }

        [Inject] public LogicTutorial LogicTutorial { get; set; }

        [Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject] public LevelUpSignal LevelUpSignal { get; set; }

        protected override void PrepareClickHandler() {
            base.PrepareClickHandler();

            // With no holder assigned, icon setup is skipped and a warning is logged, but the
            // event subscriptions below still happen.
            if (this.overheadIcon is Holder overheadIcon) {
                GameObject sportAgencyObject = GameObject.FindGameObjectWithTag(sportAgencyTag);
                // A missing tagged object or attachment child returns early, which also skips the
                // subscriptions below, so the icon then never updates from events.
                if (sportAgencyObject == null) {
                    return;
                }

                Transform iconAttachmentObject = sportAgencyObject.transform.Find(iconAttachmentObjectName);
                if (iconAttachmentObject == null) {
                    return;
                }
                
                overheadIcon.Instantiate(this);
                overheadIcon.instance.onClick.AddListener(OnOverheadUiClick);
                overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(iconAttachmentObject.position);
                
                OverheadUIDataBuildings data = new OverheadUIDataBuildings {
                    state = OverheadUIDataBuildings.State.SportAgency
                };
                data.ApplyData(overheadIcon.instance);
                // Sets the initial visibility at once instead of waiting for the first level-up or
                // room event.
                UpdateOverheadUi();
            }
            else {
                Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
            }
            
            LevelUpSignal.AddListener(OnLevelUp);
            LogicSportAgency.onRoomSizeUpdated += OnRoomUpdated;
        }

        private void OnLevelUp(int level) {
            UpdateOverheadUi();
        }

        private void OnOverheadUiClick() {
            // Icon clicks go through TryClick rather than calling OnClick directly.
            TryClick();
        }

        private void OnRoomUpdated(Room room) {
            UpdateOverheadUi();
        }
        
        private void UpdateOverheadUi() {
            if (overheadIcon != null && overheadIcon.icon != null) {
                // The icon is shown only when the feature reports CanUse; any locked state hides
                // it.
                overheadIcon.icon.gameObject.SetActive(LogicSportAgency.CanUseMyFeature.CanUse);
            }
        }

        protected override void OnClick(BaseEventData arg) {
            // Clicks are ignored in club edit mode, and during any tutorial other than the sport
            // agency's own.
            if (LogicSportAgency.isClubInEditMode) {
                return;
            }

            if (LogicTutorial.IsAnyTutorialRunning && !LogicSportAgency.isSportAgencyTutorialRunning) {
                return;
            }
            
            CanUseFeatureResult result = LogicSportAgency.CanUseMyFeature;
            // A dependency lock shows a generic unlock message, a level lock shows the required
            // level, and CanUse opens the agency view; any other result type throws.
            switch (result.Type) {
                case CanUseFeatureResult.ResultType.DependencyLocked:
                    WindowWithOptionsRequest.Dispatch(new SportAgencyLocked(),
                        new FeatureLockedWindowOptions {
                            Description = Loc.Get("sportAgencyUnlockMsg")
                        });
                    break;
                case CanUseFeatureResult.ResultType.LockedNeededLevel:
                    WindowWithOptionsRequest.Dispatch(new SportAgencyLocked(),
                        new FeatureLockedWindowOptions {
                            Description = Loc.Get("sportAgencyUnlockLVL", result.Level)
                        });
                    break;
                case CanUseFeatureResult.ResultType.CanUse:
                    // The presentation component is looked up in the scene at click time rather
                    // than held as a reference.
                    FindObjectOfType<PresentationSportAgency>().ShowView();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            // The null-conditional lets destruction proceed even if the signal was never injected.
            LevelUpSignal?.RemoveListener(OnLevelUp);
        }
    }
}
