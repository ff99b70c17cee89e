using System;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.ExerciseSelector
{
    /// <summary>
    /// One exercise button of the exercise selector: the exercise name and its duration.
    /// </summary>
    public class ExerciseSelectorItem : UIGenericMonoBehaviour
    {
        public UIGenericViewItem itemButton => genericView.GetComponent<UIGenericViewItem>("Button");

        public string txtName { set { genericView.SetText("name", value); } }

        public string txtDuration { set { genericView.SetText("duration", value); } }
    }

    /// <summary>
    /// HUD panel sliding in when a training equipment item is selected: the item's three
    /// exercises (tiers) to train the selected visitor on, and the item's upgrade badge. The
    /// exercise buttons are active only while a trainable visitor is selected.
    /// </summary>
    public class ExerciseSelectorPanel : SlidingPanel
    {
        public ExerciseSelectorItem exercise1;
        public ExerciseSelectorItem exercise2;
        public ExerciseSelectorItem exercise3;
        public UpgradeEquipmentIcon upgradeIcon;

        public event Action exercise1SelectHandler;
        public event Action exercise2SelectHandler;
        public event Action exercise3SelectHandler;
        public event Action upgradeButtonHandler;

        private void Awake()
        {
            if (genericView == null)
            {
                return;
            }
            genericView.SetButtonCallback("exercise1", () => exercise1SelectHandler?.Invoke());
            genericView.SetButtonCallback("exercise2", () => exercise2SelectHandler?.Invoke());
            genericView.SetButtonCallback("exercise3", () => exercise3SelectHandler?.Invoke());
            genericView.SetButtonCallback("upgrade", () => upgradeButtonHandler?.Invoke());
        }

        /// <summary>
        /// Shows the exercises of the equipment type; a tier the type lacks is hidden.
        /// </summary>
        public void UpdateIcons(EstateType estateType)
        {
            var items = new[] { exercise1, exercise2, exercise3 };
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] == null)
                {
                    continue;
                }
                var exercise = estateType != null && i < estateType.exercises.Length ? estateType.exercises[i] : null;
                items[i].gameObject.SetActive(exercise != null);
                if (exercise != null)
                {
                    items[i].txtName = Loc.Get(exercise.locNameId);
                    items[i].txtDuration = PrintHelper.GetTimeString(exercise.duration);
                }
            }
        }

        /// <summary>
        /// Exercises can be chosen only while a visitor the player may train is selected.
        /// </summary>
        public void SetActiveMode(bool active)
        {
            genericView.SetActive("inactive", !active);
            foreach (var alias in new[] { "exercise1", "exercise2", "exercise3" })
            {
                var button = genericView.GetComponent<UnityEngine.UI.Button>(alias);
                if (button != null)
                {
                    button.interactable = active;
                }
            }
        }

        public void SetUpgradeStates(UpgradeAvailabilityState state, int currentUpgradeLevel, int nextUpgradeProfileLevel)
        {
            if (upgradeIcon != null)
            {
                upgradeIcon.SetStates(state, currentUpgradeLevel, nextUpgradeProfileLevel);
            }
        }
    }
}
