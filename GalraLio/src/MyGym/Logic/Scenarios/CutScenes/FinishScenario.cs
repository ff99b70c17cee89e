/*
 * On entering, ends the Scenario on the FSM's own object through its Finish, then finishes the
 * action.
 */
using GalraLio.MyGym.Core.Strange.PlayMaker;

namespace GalraLio.MyGym.Logic.Scenarios.CutScenes
{
    public class FinishScenario : InjectableFsmStateAction
    {	
            public override void OnEnter()
            {
                base.OnEnter();
                Fsm.GameObject.GetComponent<Scenario>().Finish();
                Finish();
            }
    }
}
