/*
 * Opens the sport agency feature. When the click handler is prepared, it also builds an overhead
 * icon from the held prefab at the "icon_attachment" child of the object tagged "SportAgency", and
 * routes the icon's click to TryClick. The icon is kept visible only while the feature can be
 * used, rechecked on level-up and on room-size updates. A click does nothing in club edit mode or
 * while an unrelated tutorial runs. Otherwise it shows a locked window naming the dependency or
 * the required level, or opens the sport agency presenter's view.
 */
using System;
using GalraLio.MyGym.Core.Strange.Commands.Debug;
using GalraLio.MyGym.Core.Strange.Commands.Game.Person;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.SportAgency.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Presentation.Facades;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.OverheadUI;
using static GalraLio.MyGym.View.UI.OverheadUI.Components.SingleActionIcon;
using GalraLio.MyGym.View.UI.OverheadUI.Data;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using JetBrains.Annotations;

namespace GalraLio.MyGym.Presentation.Openers
{
	public class SportAgencyOpener : FeatureOpener
	{
		public static readonly string sportAgencyTag = "SportAgency";
		static readonly string iconAttachmentObjectName = "icon_attachment";
		public Holder overheadIcon;

		[Inject] public LogicSportAgency LogicSportAgency { get; set; }
		[Inject] public LogicTutorial LogicTutorial { get; set; }
		[Inject] public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }
		[Inject] public LevelUpSignal LevelUpSignal { get; set; }

		protected override void PrepareClickHandler()
		{
			base.PrepareClickHandler();
			// Without the prefab a warning is logged, but the level-up and room listeners below
			// are still added.
			if (overheadIcon != null) {
				var goWithIconAttachment = GameObject.FindGameObjectWithTag(sportAgencyTag);
				if (goWithIconAttachment != null) {
					var iconAttachment = goWithIconAttachment.transform.Find(iconAttachmentObjectName);
					// If the tagged object or its attachment child is missing, no icon is built.
					// UpdateOverheadUi guards against the null prefab holder and a null icon.
					if (iconAttachment != null) {
						overheadIcon.Instantiate(this, true);
						overheadIcon.instance.onClick.AddListener(OnOverheadUiClick);
						// The attachment's position is copied now, so the icon stays at that world
						// point even if the attachment moves later.
						overheadIcon.icon.worldPositionProvider = new FixedWorldPositionProvider(iconAttachment.position, true);
												
						var overheadUiData = new OverheadUIDataBuildings { state = OverheadUIDataBuildings.State.SportAgency };
						overheadUiData.ApplyData(overheadIcon.instance);
						UpdateOverheadUi();
					}
				}
			} else {
				Debug.LogWarningFormat("{0}: Missing Overhead UI Icon prefab.", GetType().Name);
			}

			LevelUpSignal.AddListener(OnLevelUp);
			LogicSportAgency.onRoomSizeUpdated += OnRoomUpdated;
		}

		void OnLevelUp(int level) { UpdateOverheadUi(); }
		void OnOverheadUiClick() { TryClick(); }
		void OnRoomUpdated(Logic.Rooms.RoomLogic roomLogic) { UpdateOverheadUi(); }

		void UpdateOverheadUi()
		{
			if (overheadIcon != null) {
				if (overheadIcon.icon != null) {
					// The icon's visibility follows the current CanUse flag each time this runs.
					overheadIcon.icon.gameObject.SetActive(LogicSportAgency.CanUseMyFeature.CanUse);
				}
			}
		}

		protected override void OnClick(BaseEventData arg)
		{
			if (LogicSportAgency.isClubInEditMode)
				return;

			if (LogicTutorial.IsAnyTutorialRunning && !LogicSportAgency.isSportAgencyTutorialRunning)
				return;

			var canUse = LogicSportAgency.CanUseMyFeature;
			switch (canUse.Type) {
				case CanUseFeatureResult.ResultType.DependencyLocked:
					WindowWithOptionsRequest.Dispatch(WindowTypes.FeatureLocked, new FeatureLockedWindowOptions {
						Description = Loc.Get("sportAgencyUnlockMsg")
					});
					break;

				case CanUseFeatureResult.ResultType.LockedNeededLevel:
					WindowWithOptionsRequest.Dispatch(WindowTypes.FeatureLocked, new FeatureLockedWindowOptions {
						Description = Loc.Get("sportAgencyUnlockLVL", canUse.Level)
					});
					break;

				case CanUseFeatureResult.ResultType.CanUse:
					// The presenter is looked up in the scene at click time.
					FindObjectOfType<Presentation.Facades.PresentationSportAgency>().ShowView();
					break;

				default:
					// Any result type not handled above throws.
					throw new ArgumentOutOfRangeException();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			// The null-conditional call covers a signal that was never injected. Only the level-up
			// listener is removed here.
			LevelUpSignal?.RemoveListener(OnLevelUp);
		}
	}
}
