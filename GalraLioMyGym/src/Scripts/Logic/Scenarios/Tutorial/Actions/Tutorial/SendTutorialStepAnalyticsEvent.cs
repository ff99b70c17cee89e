using GalraLio.MyGym.Core.Analytics;
using HutongGames.PlayMaker;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Tutorial
{
	/// <summary>
	/// Отправить событие-аналитику о том, что завершен определенный шаг "Сценария Тутора".
	/// </summary>
	public class SendTutorialStepAnalyticsEvent : TutorialStep
    {
        /// <summary>
        /// IP шага в "Сценарии Тутора", о котором требуется сообщить.
        /// </summary>
        public FsmInt StepIp;

        [Inject]
        public IAnalytics Analytics { get; set; }

        /// <summary>
        /// Reports the configured step number to analytics. The value is passed on unchanged, and
        /// the step finishes at once.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            var ip = this.StepIp.Value;
            this.Analytics.TutorialStepEvent(ip);
            base.Finish();
        }
    }
}
