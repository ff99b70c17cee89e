/*
 * Opens the wheel of fortune window when its 3D object is clicked; PrepareClickHandler also routes
 * the object's overhead UI action to the same OnClick. OnClick checks in order: an unavailable
 * feature opens the locked window with the unlock level, a running tutorial other than the wheel's
 * blocks the click, and an unfinished timer blocks it too. Otherwise it reshuffles the wheel items
 * and requests the wheel window.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Facades;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Presentation.Openers;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.WheelOfFortune
{
    public sealed class WheelOfFortuneOpener : FeatureOpener
    {
        [Inject]
        public LogicWheelOfFortune WheelOfFortune { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { private get; set; }


        protected override void PrepareClickHandler()
        {
            base.PrepareClickHandler();
            // WheelOfFortuneView3d must be on the same GameObject.
            var wheelOfFortuneView = gameObject.GetComponent<WheelOfFortuneView3d>();
            // Null is passed because OnClick does not read its event data.
            wheelOfFortuneView.overheadUiAction(()=>OnClick(null));
        }

        //start wheel of fortune
        protected override void OnClick(BaseEventData arg)
        {
            if (!WheelOfFortune.IsAvailable)
            {
                WindowWithOptionsRequest.Dispatch(
                new WheelOfFortuneLocked(),
                new FeatureLockedWindowOptions
                {
                    IsComingSoon = false,
                    Description = (Loc.Get("WOFWilUnlockAtMsg") + String.Format(" {0}", WheelOfFortune.LevelOfUnlock))
                }
            );
                return;
            }

            // Only the wheel's own tutorial may be running while the wheel opens.
            if (LogicTutorial.IsAnyTutorialRunning && !LogicTutorial.IsTutorialRunning<WheelOfFortuneTutorialSequence>())
            {
                return;
            }

            if (!WheelOfFortune.IsTimerFinished)
            {
                return;
            }

            // Items are reshuffled before the window is requested, so the window builds its items
            // from the new layout.
            WheelOfFortune.RandomizeItems();
            WindowRequestSignal.Dispatch(new WheelOfFortuneWindowType());
        }
    }
}
