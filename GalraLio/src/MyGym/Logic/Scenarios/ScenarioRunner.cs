/*
 * Tracks running scenario instances: Run clones a prefab under the scene object found by Init and
 * records it, Stop destroys and drops the first one whose Id matches, and IsAnyScenarioRunning
 * reports whether any are recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios
{
	public class ScenarioRunner : IScenarioRunner
	{
		public bool IsAnyScenarioRunning
		{
			get { return activeScenarios.Any(); }
		}

		public T Run<T>(T prefab) where T : Scenario
		{
			var instance = UnityEngine.Object.Instantiate(prefab, root.transform, false);
			activeScenarios.Add(instance);
			return instance;
		}

		public void Stop(string id)
		{
			// First throws if none matches, so a second Stop with the same id fails.
			var scenario = activeScenarios.First(s => s.Id == id);
			UnityEngine.Object.Destroy(scenario.gameObject);
			activeScenarios.Remove(scenario);
		}

		[PostConstruct]
		public void Init()
		{
			root = GameObject.Find(RootName);
			if (root == null)
			{
				throw new Exception(string.Format("ScenarioRunner error: could not find object '{0}'", RootName));
			}
		}

		private const string RootName = "Active Scenarios";
		private GameObject root;
		private readonly List<Scenario> activeScenarios = new List<Scenario>();
	}
}
