/*
 * Supplies tutorial sequences and accepts extra folders in which to search for tutorials.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public interface ITutorialsProvider
    {
        List<TutorialSequence> GetTutorialSequences();
        void RegisterFolderToSearchForTutorials(string folder);
    }
}
