using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Level-up window: the new level, the rewards (coins first, then resources), the things the
    /// level unlocks as list entries, and an optional button that multiplies the reward for
    /// watching a video.
    /// </summary>
    public class LevelUpView : UIBaseViewList<LevelUpUnlockItem>
    {
        /// <summary>
        /// Prefab of one reward entry: an "icon" image and a "count" text.
        /// </summary>
        public GameObject rewardItemPrefab;

        public override WindowType Type => new WindowTypes.LevelUp();

        public int Level { set { genericView.SetText("level", value.ToString()); } }

        /// <summary>
        /// Placement and multipliers of the level-up reward video.
        /// </summary>
        public LevelUpReward RewardConfig => DataTables.instance.RewardedVideosPlacements.LevelUpReward;

        public int MultiplierReward { set { genericView.SetText("multiplier", "x" + value); } }

        protected override void Awake()
        {
            base.Awake();
            itemsRoot = DefaultItemsRoot();
        }

        /// <summary>
        /// Shows or hides the video button; a shown button runs onWatch when pressed.
        /// </summary>
        public void RewardedVideoGUI(bool show, Action onWatch = null)
        {
            genericView.SetActive("btnVideo", show);
            var button = genericView.GetComponent<Button>("btnVideo");
            if (button == null)
            {
                return;
            }
            button.onClick.RemoveAllListeners();
            if (show && onWatch != null)
            {
                button.onClick.AddListener(() => onWatch());
            }
        }

        public void ClearRewardContainer()
        {
            var container = genericView.GetTransform("rewards");
            if (container == null)
            {
                return;
            }
            foreach (Transform child in container)
            {
                Destroy(child.gameObject);
            }
        }

        /// <summary>
        /// Adds a reward entry; without an icon the prefab's own icon (coins) stays.
        /// </summary>
        public void CreateRewardResourceView(int value, Sprite icon = null)
        {
            var container = genericView.GetTransform("rewards");
            if (container == null || rewardItemPrefab == null)
            {
                return;
            }
            var item = InstantiatePrefab<UIGenericView>(rewardItemPrefab, container, "reward_" + container.childCount);
            if (item == null)
            {
                return;
            }
            item.SetText("count", value.ToString());
            if (icon != null)
            {
                item.SetSprite("icon", icon);
            }
        }
    }
}
