/*
 * Runs a scenario from a prefab and returns it as the same type, stops scenarios by id, and
 * reports whether any is running.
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
