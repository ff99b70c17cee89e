/*
 * Defines three steps that each send one tutorial analytics event through the injected IAnalytics
 * on enter and then finish at once. The events are tutorial start, tutorial finish, and a step
 * event that carries the StepIp integer.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.Analytics;

namespace  GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions.Tutorial
{
    public class SendTutorialStartAnalyticsEvent : TutorialStep
    {
        [Inject]
        public IAnalytics Analytics { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            Analytics.TutorialStartEvent();
            Finish();
        }
    }
    
    public class SendTutorialFinishedAnalyticsEvent : TutorialStep
    {
        [Inject]
        public IAnalytics Analytics { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            Analytics.TutorialFinishEvent();
            Finish();
        }
    }
    
    public class SendTutorialStepAnalyticsEvent : TutorialStep
    {
        /// <summary>
        /// Its value is passed to TutorialStepEvent as the step number.
        /// </summary>
        public FsmInt StepIp;
        
        [Inject]
        public IAnalytics Analytics { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            Analytics.TutorialStepEvent(StepIp.Value);
            Finish();
        }
    }
}
