/*
 * Shows the daily quests window and, when its view model asks to open the backpack, reveals the
 * back image and fades out the main window. The window hides itself once the backpack view reports
 * that its animation is over. Both event handlers remove themselves on their first call, so each
 * reacts once after Start.
 */
using GalraLio.MyGym.Logic.Quests.DailyQuest;
using GalraLio.MyGym.View.UI.Quests;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Windows.Quests {
    public class DailyQuestsWindow : Window<DailyQuestsWindowViewModel, DailyQuestsWindowOptions> {

        [SerializeField, EditorAssigned] protected Image back;
        [SerializeField, EditorAssigned] protected CanvasGroup mainWindow;
        [SerializeField, EditorAssigned] protected BackPackView backPackView;

        public override WindowType Type { get; } = new WindowTypes.DailyQuests();

        protected override DailyQuestsWindowOptions DefaultOptions => new DailyQuestsWindowOptions();

        /// <summary>
        /// The options type has no members, so there is nothing to read here.
        /// </summary>
        protected override void ParseOptions(DailyQuestsWindowOptions options) {
        }

        protected override void Start() {
            base.Start();
            ViewModel.OpenBackpack += OnBackpackOpening;
            backPackView.AnimationOver += OnAnimationOver;
        }

        private void OnAnimationOver() {
            backPackView.AnimationOver -= OnAnimationOver;
            Hide();
        }

        private void OnBackpackOpening(DailyQuest dailyQuest) {
            ViewModel.OpenBackpack -= OnBackpackOpening;
            back.gameObject.SetActive(true);
            // Hiding is driven by the backpack view's AnimationOver event, not by this fade.
            mainWindow.FadeOut(1f);
        }
    }

    public class DailyQuestsWindowOptions : IWindowOptions {
    }
}
