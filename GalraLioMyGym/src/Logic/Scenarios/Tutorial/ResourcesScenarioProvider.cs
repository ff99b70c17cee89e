/*
 * Loads tutorial sequences and cut scenes as Unity resource assets. Tutorials come from every
 * registered folder in registration order, starting with the built-in one. Cut scenes come from
 * one fixed folder.
 */
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Scenarios.Tutorial;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;
using UnityEngine;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public class ResourcesScenarioProvider : ITutorialsProvider, ICutScenesProvider
    {
        private readonly List<string> tutorialFolders = new List<string>()
        {
            "Scenarios/Tutorials",
        };

        public List<TutorialSequence> GetTutorialSequences()
        {
            var result = new List<TutorialSequence>();
            foreach (var f in tutorialFolders)
            {
                // Each folder is searched separately, so results keep folder order.
                result.AddRange(Resources.LoadAll<TutorialSequence>(f).ToList());
            }

            return result;
        }

        /// <summary>
        /// New folders take effect on the next GetTutorialSequences call. A folder added twice is
        /// loaded twice, giving duplicate entries.
        /// </summary>
        public void RegisterFolderToSearchForTutorials(string folder)
        {
            tutorialFolders.Add(folder);
        }

        public List<CutScene> GetCutScenes()
        {
            return Resources.LoadAll<CutScene>("Scenarios/CutScenes").ToList();
        }
    }
}
