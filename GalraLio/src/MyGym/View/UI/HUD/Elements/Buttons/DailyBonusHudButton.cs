/*
 * HUD button that opens the daily bonus window, offered only while LogicQuests reports the bonus
 * available.
 */
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Quests.Facade;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class DailyBonusHudButton : HudWindowOpener
    {
        [Inject]
        public LogicQuests LogicQuests { get; set; }

        public override WindowType Type
        {
            get { return new WindowTypes.DailyBonus(); }
        }

        protected override bool CanBeEnabled
        {
            get { return LogicQuests.DailyBonus.IsAvailable(); }
        }

        protected override void OnElementShown(bool value)
        {
            // The search starts at the parent and goes upward; if no GridLayoutGroup is found,
            // grid is null and the next line throws.
            var grid = transform.parent.GetComponentInParent<GridLayoutGroup>();
            // Disabling and re-enabling the grid makes it lay out its children again after this
            // button appears or disappears.
            grid.enabled = false;
            grid.enabled = true;
        }
    }
}
