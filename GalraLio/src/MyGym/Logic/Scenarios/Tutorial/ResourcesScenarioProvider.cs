/*
 * Supplies tutorial sequences and cut scenes by loading all assets of each type from the Unity
 * Resources folders "Scenarios/Tutorials" and "Scenarios/CutScenes". Each call loads again and
 * returns a new list.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    using GalraLio.MyGym.Logic.Tutorial.CutScenes;

    using UnityEngine;
    using System.Linq;

    public class ResourcesScenarioProvider : ITutorialsProvider, ICutScenesProvider
    {
        public List<TutorialSequence> GetSequences()
        {
            return Resources.LoadAll<TutorialSequence>("Scenarios/Tutorials").ToArray().ToList();
        }

        public List<CutScene> GetCutScenes()
        {
            return Resources.LoadAll<CutScene>("Scenarios/CutScenes").ToArray().ToList();
        }
    }
}
