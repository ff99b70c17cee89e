/*
 * Keeps a quest-list row's named children in step with two stored states, the panel state and the
 * quest state. Setting either property stores the value and reapplies both updates, so
 * backgrounds, name and icons always reflect the current pair. The name text and colour are
 * write-only and go straight to the generic view.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine.UI;
using GalraLio.MyGym.Logic.Quests;
using UnityEngine;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Quests
{
    /// <summary>
    /// Quest-list row whose background and status icon depend on both the panel state and the quest
    /// state.
    /// </summary>
    public class LaneQuestNameItem: UIBaseViewListItem
	{
        public enum PanelState
        {
            Inactive,
            Active,
            Selected
        }

        public PanelState panelState
        {
            get { return panelState_; }
            set
            {
                // Both updates run on either setter, because the icons depend on the panel state
                // as well.
                panelState_ = value;
                UpdatePanelState();
                UpdateQuestState();
            }
        }
        /// <summary>
        /// Defaults to Inactive, the first member, but nothing is applied until a setter runs.
        /// </summary>
        PanelState panelState_;

        /// <summary>
        /// Active and Waiting have no icon of their own, so UpdateQuestState hides all three icons
        /// for them.
        /// </summary>
        public enum QuestState
        {
            New,
            Completed,
            Claimed,
            Active,
            Waiting
        }

        public Color questNameColor
        {
            set
            {
                genericView.GetComponent<Text>("questName").color = value;
            }
        }

        public QuestState questState
        {
            get { return questState_; }
            set
            {
                questState_ = value;
                UpdatePanelState();
                UpdateQuestState();
            }
        }
        QuestState questState_;

        public string questName
        {
            set
            {
                genericView.SetText("questName", value);
            }
        }

        /// <summary>
        /// Exactly one background is active at a time, because each of the three enum values is
        /// tested against its own child.
        /// </summary>
        void UpdatePanelState()
        {
            genericView.SetActive("inactiveBack",
                panelState_ == PanelState.Inactive);
            genericView.SetActive("normalBack",
                panelState_ == PanelState.Active);
            genericView.SetActive("selectedBack",
                panelState_ == PanelState.Selected);
            // Inactive rows hide the name. UpdateQuestState hides every status icon for them as
            // well.
            genericView.SetActive("questName",
                panelState_ != PanelState.Inactive);
        }

        /// <summary>
        /// For example, Selected with Completed shows only completedIcon, and Inactive with
        /// Completed shows none.
        /// </summary>
        void UpdateQuestState()
        {
            genericView.SetActive("newIcon",
                panelState_ != PanelState.Inactive && 
                questState_ == QuestState.New);
            genericView.SetActive("completedIcon",
                panelState_ != PanelState.Inactive && questState_ == QuestState.Completed);
            genericView.SetActive("claimedIcon",
                panelState_ != PanelState.Inactive && questState_ == QuestState.Claimed);
        }
    }
}
