namespace GalraLio.MyGym.Logic.Scenarios
{
    public interface IScenarioRunner
    {
        bool IsAnyScenarioRunning { get; }

        T Run<T>(T prefab) where T : Scenario;
        void Stop(string id);
    }
}
