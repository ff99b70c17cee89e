using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.OverheadUI.Components
{
    /// <summary>
    /// Single action icon with a reward multiplier badge: either an offer to multiply the reward
    /// (a button, usually watching an ad) or a mark that the multiplier is already active.
    /// </summary>
    [AddComponentMenu("Kingdom/View/UI/Overhead UI/Components/Single Action Icon With Reward Multiplier")]
    [DisallowMultipleComponent]
    public class SingleActionIconWithRewardMultiplier : SingleActionIcon
    {
        [SerializeField] private Button rewardMultiplierButton;
        [SerializeField] private GameObject activeMultiplierMark;

        private readonly Button.ButtonClickedEvent fallbackClickEvent = new Button.ButtonClickedEvent();

        /// <summary>
        /// Shows the offer to multiply the reward.
        /// </summary>
        public bool RewardMultiplier
        {
            set
            {
                if (rewardMultiplierButton != null)
                {
                    rewardMultiplierButton.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// Shows that the multiplier already applies.
        /// </summary>
        public bool ActiveMultiplier
        {
            set
            {
                if (activeMultiplierMark != null)
                {
                    activeMultiplierMark.SetActive(value);
                }
            }
        }

        public Button.ButtonClickedEvent onRewardMultiplierClick =>
            rewardMultiplierButton != null ? rewardMultiplierButton.onClick : fallbackClickEvent;
    }
}
