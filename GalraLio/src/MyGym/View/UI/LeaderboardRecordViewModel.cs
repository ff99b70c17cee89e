/*
 * Holds one leaderboard entry's display values (name, place, score, and whether it is the local
 * player) for data binding, and raises PropertyChanged only when a setter gets a value different
 * from the stored one. FromRecord copies the fields out of a LeaderboardRecord and also keeps the
 * record itself. When the view invokes SwitchToOwnersGym, SwitchRequested is raised with that kept
 * record.
 */
using System;
using System.ComponentModel;
using GalraLio.MyGym.Core.Network;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI
{
	/// <summary>
	/// A UnityWeld View Model class for a leaderboard record.
	/// </summary>
	[Binding]
	public class LeaderboardRecordViewModel : INotifyPropertyChanged
	{
        [Binding] public string PlayerName
        {
            get { return playerName; }
            set
            {
                // Ordinal comparison, so names that differ only in case or culture rules still
                // count as a change and notify.
                if (String.Equals(playerName, value, StringComparison.Ordinal)) return;
                playerName = value;
                OnPropertyChanged("PlayerName");
            }
        }

        [Binding]
        public int PlayerPlace
        {
            get { return playerPlace; }
            set
            {
                if (playerPlace == value) return;
                playerPlace = value;
                OnPropertyChanged("PlayerPlace");
            }
        }

        [Binding]
        public int PlayerScore
        {
            get { return playerScore; }
            set
            {
                if (playerScore == value) return;
                playerScore = value;
                OnPropertyChanged("PlayerScore");
            }
        }

        [Binding]
        public bool IsMe
        {
            get { return isMe; }
            set
            {
                if (isMe == value) return;
                isMe = value;
                OnPropertyChanged("IsMe");
            }
        }

        /// <summary>
        /// Starts with an empty delegate, so SwitchToOwnersGym can invoke it without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event Action<LeaderboardRecord> SwitchRequested = delegate { };

        public event PropertyChangedEventHandler PropertyChanged;

        private string playerName;
	    private int playerPlace;
        private int playerScore;
        private bool isMe;
        private LeaderboardRecord record;

        public static LeaderboardRecordViewModel FromRecord(LeaderboardRecord record, bool isMe)
        {
            var model = new LeaderboardRecordViewModel();
            model.PlayerName = record.name;
            model.PlayerPlace = record.index;
            model.PlayerScore = record.score;
            model.IsMe = isMe;
            // The record is kept privately and is not bindable; it exists only to be handed back
            // through SwitchRequested.
            model.record = record;
            return model;
        }

	    [Binding]
	    public void SwitchToOwnersGym()
	    {
	        // A model built with the constructor rather than FromRecord has no record, so
	        // listeners receive null.
	        SwitchRequested(record);
	    }

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copies the delegate to a local so an unsubscribe between the null check and the call
            // cannot leave it null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
