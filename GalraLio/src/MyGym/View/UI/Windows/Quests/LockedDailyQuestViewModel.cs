/*
 * View model for a daily-quest slot that has not been unlocked yet. It only exposes the required
 * level to UnityWeld bindings and raises PropertyChanged when that level changes. Quest
 * replacement events are accepted and ignored.
 */
using System.ComponentModel;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Windows.Quests
{
    [Binding]
    public class LockedDailyQuestViewModel : IDailyQuestPanelViewModel, INotifyPropertyChanged
    {
        private int levelNeeded;

        public LockedDailyQuestViewModel(int levelNeeded)
        {
            LevelNeeded = levelNeeded;
        }

        [Binding]
        public int LevelNeeded
        {
            get { return levelNeeded; }
            set
            {
                // Setting the same level again sends no change notification.
                if (levelNeeded == value)
                {
                    return;
                }
                levelNeeded = value;
                OnPropertyChanged("LevelNeeded");
            }
        }

        /// <summary>
        /// A locked slot shows no quest data, so a replacement needs no update.
        /// </summary>
        public void OnDailyQuestReplaced(Logic.Quests.DailyQuest.DailyQuest oldOne,
            Logic.Quests.DailyQuest.DailyQuest newOne)
        {
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first so an unsubscribe between the null check and
            // the call cannot null it.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
