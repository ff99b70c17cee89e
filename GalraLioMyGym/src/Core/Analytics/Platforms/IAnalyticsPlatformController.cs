/*
 * Exposes to platforms the events the manager raises for IAnalytics calls, which platforms attach
 * to in their constructors. It also provides a shared LogEvent for their own log lines. Handlers
 * run synchronously inside the manager's call.
 */
namespace GalraLio.MyGym.Core.Analytics.Platforms
{
    public interface IAnalyticsPlatformController
    {
        event SetCurrentLevel onSetCurrentLevel;
        event SetCustomerId onSetCustomerId;
        event BusinessEvent onBusinessEvent;
        event ProgressionEvent onProgressionEvent;
        event GameEvent onGameEvent;
        event GameEvent<double> onDoubleParameterGameEvent;
        event GameEvent<int> onIntParameterGameEvent;
        event GameEvent<long> onLongParameterGameEvent;
        event GameEvent<string> onStringParameterGameEvent;
        event MultiParameterGameEvent onMultiParameterGameEvent;
        event SpendMoneyEvent onSpendMoneyEvent;
        event AddMoneyEvent onAddMoneyEvent;

        event TutorialStepEvent onTutorialStepEvent;
        event TutorialStartEvent onTutorialStartEvent;
        event TutorialFinishEvent onTutorialFinishEvent;

        event SetInAppsCount onSetInAppsCountEvent;

        /// <summary>
        /// Takes an event label, a color name and the text, in the same form as the manager's own
        /// calls.
        /// </summary>
        void LogEvent(string eventType, string color, string text);
    }
}
