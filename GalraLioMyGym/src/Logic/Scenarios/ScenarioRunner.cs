/*
 * Keeps the scenario instances that are currently running. Init must find the scene root object
 * first, Run clones a prefab under it and tracks the clone, and Stop destroys and forgets one by
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios
{
    public class ScenarioRunner : IScenarioRunner
    {
        private const string RootName = "Active Scenarios";
        private GameObject root;

        private readonly List<Scenario> activeScenarios = new List<Scenario>();

        public bool IsAnyScenarioRunning
        {
            get { return activeScenarios.Any(); }
        }
        
        public T Run<T>(T prefab) where T : Scenario
        {
            // Passing false places the clone by its local transform under the root.
            var instance = UnityEngine.Object.Instantiate(prefab, root.transform, false);
            activeScenarios.Add(instance);
            return instance;
        }

        public void Stop(string id)
        {
            // Find returns the first match, so with duplicate ids one call stops one instance; an
            // unknown id is ignored.
            var scenario = activeScenarios.Find(s => s.Id == id);
            if (scenario == null) return;

            UnityEngine.Object.Destroy(scenario.gameObject);
            activeScenarios.Remove(scenario);
        }
        
        [PostConstruct]
        public void Init()
        {
            root = GameObject.Find(RootName);
            if (root == null)
            {
                throw new Exception($"ScenarioRunner error: could not find object '{RootName}'");
            }
        }
    }
}
