using GalraLio.MyGym.Core.Analytics;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Tutorial
{
	/// <summary>
	/// Отправить событие-аналитику о том, что "Сценарий Тутора" запущен.
	/// </summary>
	public class SendTutorialStartAnalyticsEvent : TutorialStep
	{
		[Inject]
		public IAnalytics Analytics { get; set; }

		/// <summary>
		/// Reports that the tutorial scenario has started, then finishes at once.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			this.Analytics.TutorialStartEvent();
			base.Finish();
		}
	}
}
