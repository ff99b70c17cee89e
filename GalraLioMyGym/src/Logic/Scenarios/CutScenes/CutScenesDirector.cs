/*
 * Loads the cut scene list once after injection, then plays one by id: the matching prefab goes to
 * the scenario runner, which instantiates it, and the new instance is played and returned.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;

namespace GalraLio.MyGym.Logic.Scenarios.CutScenes
{
    public class CutScenesDirector
    {
        [Inject]
        public ICutScenesProvider CutScenesProvider { get; set; }

        [Inject]
        public IScenarioRunner ScenarioRunner { get; set; }

        private List<CutScene> cutScenes;

        [PostConstruct]
        public void Init()
        {
            cutScenes = CutScenesProvider.GetCutScenes();
        }

        public CutScene Run(string id)
        {
            // First throws when no cut scene has this id.
            var cutScene = cutScenes.First(cs => cs.Id == id);
            var cutScenePlayer = ScenarioRunner.Run(cutScene);
            cutScenePlayer.Play();
            return cutScenePlayer;
        }
    }
}
