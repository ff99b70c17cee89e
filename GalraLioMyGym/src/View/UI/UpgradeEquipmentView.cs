using System;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Window offering the upgrade of one equipment item: its picture and name, its upgrade
    /// level, the player's platinum, the prices of the upgrade and whether it can be done. The
    /// upgrade button reports the item to upgradeButtonHandler.
    /// </summary>
    public class UpgradeEquipmentView : UIBaseView
    {
        public event Action<int> upgradeButtonHandler;

        private int equipmentId;

        public override WindowType Type => new WindowTypes.UpgradeEquipment();

        protected override void Awake()
        {
            base.Awake();
            if (genericView != null)
            {
                genericView.SetButtonCallback("btnUpgrade", OnUpgradeClick);
            }
        }

        public void Show(int equipmentId, string description, Sprite icon, string title,
            UpgradeAvailabilityState state, int upgradeLevel, int platinumAmount,
            EquipmentUpgradeInfo premiumUpgradeInfo, EquipmentUpgradeInfo platinumUpgradeInfo)
        {
            this.equipmentId = equipmentId;

            genericView.SetText("title", title);
            genericView.SetText("description", description ?? string.Empty);
            genericView.SetSprite("icon", icon);
            genericView.SetText("level", upgradeLevel.ToString());
            genericView.SetText("platinum", platinumAmount.ToString());
            genericView.SetText("premiumPrice", premiumUpgradeInfo != null ? premiumUpgradeInfo.costAmount.ToString() : string.Empty);
            genericView.SetText("platinumPrice", platinumUpgradeInfo != null ? platinumUpgradeInfo.costAmount.ToString() : string.Empty);
            genericView.SetActive("btnUpgrade", state == UpgradeAvailabilityState.EquipmentAvailable);
            genericView.SetActive("full", state == UpgradeAvailabilityState.EquipmentFull);

            Show();
        }

        private void OnUpgradeClick()
        {
            upgradeButtonHandler?.Invoke(equipmentId);
        }
    }
}
