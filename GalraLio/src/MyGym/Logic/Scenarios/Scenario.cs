/*
 * Base view for runnable scenarios: subclasses supply Id, and Finish has the injected runner stop
 * the active scenario with that Id.
 */
#pragma warning disable 0649
namespace GalraLio.MyGym.Logic.Scenarios
{
    public abstract class Scenario : strange.extensions.mediation.impl.View
    {
        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }

        public void Finish()
        {

           ScenarioRunner.Stop(Id);

        }
        
        public abstract string Id { get; }
    }
}
