/*
 * Shows an achievements HUD button once the player is past rank 1 or has completed any task,
 * except while windows are in edit mode. A badge counts completed tasks not yet claimed. The badge
 * is refreshed on each visibility check and whenever the claimed, completed or rank-updated
 * signals fire; Start adds these listeners after the base start.
 */
using System.Linq;
using JetBrains.Annotations;
using strange.extensions.signal.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Achievements.Facade;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    /// <summary>
    /// HUD button for achievements, with a count badge for completed rewards not yet claimed.
    /// </summary>
    public class AchievementsHudButton : HudButton
    {
        [Inject]
        public LogicRankAchievements Achievements { get; set; }

        [Inject]
        public AchievementComplete AchievementComplete { get; set; }

        [Inject]
        public AchievementClaimed AchievementClaimed { get; set; }

        [Inject]
        public RankUpdated RankUpdated { get; set; }

        [EditorAssigned, SerializeField]
        protected Text counter;

        [EditorAssigned, SerializeField]
        protected GameObject counterObject;

        protected override bool CanBeEnabled
        {
            get
            {
                // Edit mode returns before the badge refresh, so the badge is not updated while
                // editing.
                if (Gui.windows.states.inEditMode)
                {
                    return false;
                }
                // The badge refreshes each time visibility is checked.
                UpdateCounter();

                // Shown after rank 1, or once any task is completed.
                return Achievements.currentRank > 1 ||
                       Achievements.tasks.Count(t => t.completed) > 0;
            }
        }

        protected override void Start()
        {
            base.Start();
            // A signal that was not injected gets no listener; the rank value is dropped because
            // the count is read from Achievements.
            AchievementClaimed?.AddListener(UpdateCounter);
            AchievementComplete?.AddListener(UpdateCounter);
            RankUpdated?.AddListener(rank => UpdateCounter());
        }

        private void UpdateCounter()
        {
            var count = Achievements.tasks.Count(t => t.completed && !t.claimed);
            // Counts above 3 show as "3+".
            counter.text = count <= 3 ? count.ToString() : "3+";
            // Zero hides the badge, so "0" is never visible.
            counterObject.SetActive(count > 0);
        }
    }
}
