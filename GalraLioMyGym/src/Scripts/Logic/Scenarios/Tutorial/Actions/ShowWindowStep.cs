/*
 * Tutorial step that converts the inspector's PlayMakerWindowType to the real window type and
 * requests that window through WindowRequestSignal. It then finishes at once.
 */
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class ShowWindowStep : TutorialStep
    {
        public PlayMakerWindowType TypeToOpen;

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }
        
        public override void OnEnter()
        {
            base.OnEnter();
            WindowRequestSignal.Dispatch(TypeToOpen.ToRealType());
            Finish();
        }
    }
}
