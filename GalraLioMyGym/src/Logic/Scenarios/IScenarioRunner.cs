/*
 * Runs a scenario from a prefab and returns a T; stops scenarios by string id.
 */
namespace GalraLio.MyGym.Logic.Scenarios
{
    public interface IScenarioRunner
    {
        bool IsAnyScenarioRunning { get; }

        T Run<T>(T prefab) where T : Scenario;
        
        void Stop(string id);
    }
}
