namespace GalraLio.MyGym.Core.Analytics
{
    /// <summary>
    /// The game's analytics calls; AnalyticsManager passes each one to every analytics platform.
    /// </summary>
    public interface IAnalytics
    {
        /// <summary>Starts every analytics platform; true once they are ready.</summary>
        System.Threading.Tasks.Task<bool> InitAsync();
        void SetCurrentLevel(int level);
        void SetInAppsCount(int count);
        void BusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId);
        void ProgressionEvent(int newLevel);
        void GameEvent(string eventName);
        void GameEvent(string eventName, string paramName, double value);
        void GameEvent(string eventName, string paramName, int value);
        void GameEvent(string eventName, string paramName, long value);
        void GameEvent(string eventName, string paramName, string value);
        void GameEvent(string eventName, params GameEventParam[] parameters);
        void DetailedGameEvent(string eventName, string paramName, string value);
        void DetailedGameEvent(string eventName, params GameEventParam[] parameters);
        void SpendMoneyEvent(string currency, int amount, SpendingInfo info);
        void AddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp);
        void TutorialStepEvent(int step);
        void TutorialStartEvent();
        void TutorialFinishEvent();
        /// <summary>Reports an amount received, as a game event whose parameter is the source.</summary>
        void FitbucksReceived(int amount, string source);
    }
}
