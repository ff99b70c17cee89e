/*
 * Runs cut scenes by id: Init caches the provider's list once after injection, and Run passes the
 * matching prefab to the scenario runner, then plays and returns the instance it created.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.CutScenes
{
    public class CutScenesDirector
    {
        [Inject]
        public ICutScenesProvider CutScenesProvider { get; set; }

        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }

        [PostConstruct]
        public void Init()
        {
            cutScenes = CutScenesProvider.GetCutScenes();
        }

        public CutScene Run(string id)
        {
            // First throws when no cached cut scene matches the id.
            CutScene runningScene = ScenarioRunner.Run(cutScenes.First(cutScene => cutScene.Id == id));
            runningScene.Play();
            return runningScene;
        }

        private List<CutScene> cutScenes;
    }
}
