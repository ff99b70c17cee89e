/*
 * HUD button that opens the trainers window, offered only when LogicTrainers reports the trainers
 * feature usable.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Trainers.Facade;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class TrainersHudButton : HudWindowOpener
    {
        [Inject]
        public LogicTrainers Trainers { get; set; }

        public override WindowTypes Type
        {
            get { return WindowTypes.Trainers; }
        }

        protected override bool CanBeEnabled
        {
            get
            {
                return Trainers.canUseMyFeature.canUse;
            }
        }
    }
}
