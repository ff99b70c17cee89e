/*
 * Drives an equipment upgrade badge in the exercise selector through named children of a generic
 * view. One availability state chooses which of the locked, available and full markers is active.
 * The badge also shows stars for the current upgrade level and the profile level needed for the
 * next upgrade. Every child is looked up by name through genericView on each access, so the names
 * used here must match the children set up on the view.
 */
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Logic;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Rooms.Facade;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD.ExerciseSelector
{
    [DisallowMultipleComponent]
    [AddComponentMenu("Kingdom/View/UI/HUD/Exercise Selector/Upgrade Equipment Icon")]
    public class UpgradeEquipmentIcon : UIGenericMonoBehaviour
    {
        /// <summary>
        /// Looked up by name on every read; nothing is cached.
        /// </summary>
        public UIGenericViewItem itemButton
        {
            get
            {
                return genericView.GetComponent<UIGenericViewItem>("Button");
            }
        }

        private void
            Awake()
        {
        }

        public void SetStates(UpgradeAvailabilityState state, int currentUpgradeLevel, int nextUpgradeProfileLevel)
        {
            // FeatureUnavailable hides the whole badge and keeps the earlier child states, stars
            // and text.
            if (state == UpgradeAvailabilityState.FeatureUnavailable)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                // Reactivates the badge only when it is hidden, for example after an earlier
                // FeatureUnavailable.
                if (!this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(true);
                }

                // FeatureAvailable shows the same locked marker as EquipmentLocked; any state not
                // named in these three lines turns all three markers off.
                activeUpgradeLocked = state == UpgradeAvailabilityState.EquipmentLocked ||
                                      state == UpgradeAvailabilityState.FeatureAvailable;
                activeUpgradeAvailable = state == UpgradeAvailabilityState.EquipmentAvailable;
                activeUpgradeFull = state == UpgradeAvailabilityState.EquipmentFull;
                stars.level = currentUpgradeLevel;
                // The required level text and the stars are updated even when the state is full.
                txtLevelRequired = nextUpgradeProfileLevel.ToString();
            }
        }

        /// <summary>
        /// These write-only setters each toggle one named child of the generic view.
        /// </summary>
        protected bool activeUpgradeAvailable
        {
            set { genericView.SetActive("UpgradeAvailable", value); }
        }

        protected bool activeUpgradeLocked
        {
            set { genericView.SetActive("UpgradeLocked", value); }
        }

        protected bool activeUpgradeFull
        {
            set { genericView.SetActive("UpgradeFull", value); }
        }

        /// <summary>
        /// Each read returns the StarsIcon found under the child named "Stars"; setting its level
        /// updates that component.
        /// </summary>
        protected StarsIcon stars
        {
            get
            {
                return genericView.GetComponent<StarsIcon>("Stars");
            }
        }

        protected string txtLevelRequired
        {
            set { genericView.SetText("LevelRequired", value); }
        }
    }
}
