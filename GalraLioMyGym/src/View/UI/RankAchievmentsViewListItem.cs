using System;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// One task of the rank achievements list: its title and icon, a hint, the reward, and
    /// either its progress, a claim button or the completed mark.
    /// </summary>
    public class RankAchievmentsViewListItem : UIBaseViewListItem
    {
        /// <summary>
        /// Called with the item's idx when its claim button is pressed.
        /// </summary>
        public Action<int> OnClaim_Callback;

        public string title { set { genericView.SetText("title", value); } }
        public string subTitle { set { genericView.SetText("subTitle", value); } }
        public Sprite icon { set { genericView.SetSprite("icon", value); } }
        public int reward { set { genericView.SetText("reward", value.ToString()); } }
        public string steps { set { genericView.SetText("steps", value); } }
        public float progress { set { genericView.SetSliderValue("progress", value); } }
        public bool progressOn { set { genericView.SetActive("progressBar", value); } }
        public bool claimOn { set { genericView.SetActive("btnClaim", value); } }
        public bool completedOn { set { genericView.SetActive("completed", value); } }

        /// <summary>
        /// Tooltip of the task; its title and text are set by the presenter.
        /// </summary>
        public UIHintBehaviour hint => genericView.GetComponent<UIHintBehaviour>("hint");

        protected override void Awake()
        {
            base.Awake();
            if (genericView != null)
            {
                genericView.SetButtonCallback("btnClaim", () => OnClaim_Callback?.Invoke(idx));
            }
        }
    }
}
