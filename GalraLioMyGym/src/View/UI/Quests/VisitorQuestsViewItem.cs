using System;
using GalraLio.MyGym.Logic.Quests.Base;
using GalraLio.MyGym.View.UI.Base;

namespace GalraLio.MyGym.View.UI.Quests
{
    /// <summary>
    /// One row of the visitor quests list. A row shows either a visitor's quest (progress and
    /// reward), a visitor who waits (time left and a skip button), or the style level the gym
    /// needs for one more visitor.
    /// </summary>
    public class VisitorQuestsViewItem : UIBaseViewListItem
    {
        public enum ItemType
        {
            Normal,
            Timer,
            NextVisitor,
        }

        public ItemType itemType { get; private set; }

        /// <summary>
        /// Reward the shown quest gives; set by SetNormalMode.
        /// </summary>
        public QuestRewards rewards { get; private set; }

        /// <summary>
        /// Called when the skip button of a waiting visitor is pressed.
        /// </summary>
        public Action skipHandler;

        public override bool selected
        {
            get { return base.selected; }
            set
            {
                base.selected = value;
                genericView.SetActive("selected", value);
            }
        }

        public string visitorName { set { genericView.SetText("name", value); } }
        public string time { set { genericView.SetText("time", value); } }
        public int skipPrice { set { genericView.SetText("skipPrice", value.ToString()); } }
        public bool isTrainerClient { set { genericView.SetActive("trainerClient", value); } }

        protected override void Awake()
        {
            base.Awake();
            if (genericView != null)
            {
                genericView.SetButtonCallback("btnSkip", () => skipHandler?.Invoke());
            }
        }

        public void SetNormalMode(int objectivesCount, int objectivesCompleted, QuestRewards rewards, bool shouldBecomeSportsman)
        {
            SetMode(ItemType.Normal);
            this.rewards = rewards;
            genericView.SetText("progress", objectivesCompleted + "/" + objectivesCount);
            genericView.SetActive("sportsman", shouldBecomeSportsman);
        }

        public void SetTimerMode()
        {
            SetMode(ItemType.Timer);
            skipHandler = null;
        }

        public void SetNextVisitorMode(int styleLevel)
        {
            SetMode(ItemType.NextVisitor);
            genericView.SetText("styleLevel", styleLevel.ToString());
        }

        private void SetMode(ItemType type)
        {
            itemType = type;
            genericView.SetActive("normal", type == ItemType.Normal);
            genericView.SetActive("timer", type == ItemType.Timer);
            genericView.SetActive("nextVisitor", type == ItemType.NextVisitor);
        }
    }
}
