namespace GalraLio.MyGym.Core.Analytics.Platforms
{
	// The events of IAnalyticsPlatformController that AnalyticsManager raises for every IAnalytics
	// call and the analytics platforms subscribe to.

	public delegate void SetCurrentLevel(int level);

	public delegate void SetCustomerId(string id);

	public delegate void BusinessEvent(string currency, decimal amount, SpendingInfo info, string cartType, string receiptInApp, string transactionId);

	public delegate void ProgressionEvent(int newLevel);

	public delegate void GameEvent(string eventName);

	/// <summary>
	/// A game event with one named parameter of type T.
	/// </summary>
	public delegate void GameEvent<T>(string eventName, string paramName, T value);

	public delegate void MultiParameterGameEvent(string eventName, params GameEventParam[] parameters);

	public delegate void SpendMoneyEvent(string currency, int amount, SpendingInfo info);

	public delegate void AddMoneyEvent(string currency, int amount, SpendingInfo info, bool isInApp);

	public delegate void TutorialStepEvent(int step);

	public delegate void TutorialStartEvent();

	public delegate void TutorialFinishEvent();
}
