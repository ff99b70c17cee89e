using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Tutorial
{
	/// <summary>
	/// Отправить событие-аналитику о том, что "Сценарий Тутора" завершен.
	/// </summary>
	public class SendTutorialFinishedAnalyticsEvent : TutorialStep
    {
        [Inject]
        public IAnalytics Analytics { get; set; }

        /// <summary>
        /// Reports that the tutorial scenario is finished, then finishes the step at once.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            this.Analytics.TutorialFinishEvent();
            this.Finish();
        }
    }
}
