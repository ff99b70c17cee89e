/*
 * A PlayMaker state action that, on entering, stops the Scenario on the FSM's own GameObject and
 * then ends itself.
 */
using GalraLio.MyGym.Core.Strange.PlayMaker;
using UnityEngine;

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
