/*
 * Base for running scenario instances; Finish asks the injected runner to stop whichever active
 * scenario has this Id.
 */
using strange.extensions.mediation.impl;

namespace GalraLio.MyGym.Logic.Scenarios
{
    public abstract class Scenario : strange.extensions.mediation.impl.View
    {
        public abstract string Id { get; }

        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }

        public void Finish()
        {
            ScenarioRunner.Stop(Id);
        }
    }
}
