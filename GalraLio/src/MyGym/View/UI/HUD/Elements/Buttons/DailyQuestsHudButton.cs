/*
 * HUD button that opens the daily quests window. It is offered only outside edit mode and once
 * quests are available by level. It also shows a count badge fed by the DailyQuestsCountUpdated
 * signal, which Start subscribes and OnDestroy unsubscribes.
 */
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Logic.Quests.Tutorial;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class DailyQuestsHudButton : HudWindowOpener
    {
        [Inject]
        public LogicQuests LogicQuests { get; set; }
        [Inject]
        public DailyQuestsCountUpdated DailyQuestsCountUpdated { get; set; }

        public override WindowTypes Type
        {
            get { return WindowTypes.DailyQuests; }
        }

        protected override bool CanBeEnabled
        {
            get
            {
                // Edit mode is checked first, so the quest level check only runs outside edit
                // mode.
                return !Gui.windows.states.inEditMode && LogicQuests.dailyQuests.IsAvailableByLevel();
            }
        }

        [EditorAssigned]
        [SerializeField]
        protected Text questsCount;

        protected override void Start()
        {
            base.Start();
            DailyQuestsCountUpdated.AddListener(OnDailyQuestsUpdated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            DailyQuestsCountUpdated.RemoveListener(OnDailyQuestsUpdated);
        }

        private void OnDailyQuestsUpdated(int count)
        {
            // Counts above three collapse to a label: 5 shows "3+", while 2 shows "2".
            questsCount.text = count > 3 ? "3+" : count.ToString();
            // The badge is the text's parent object, hidden at zero so an empty count shows
            // nothing.
            questsCount.transform.parent.gameObject.SetActive(count > 0);
        }
    }
}
