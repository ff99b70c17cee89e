/*
 * Declares an empty tutorial anchor type adding nothing to TutorialAnchor.
 */
using GalraLio.Utils;

namespace GalraLio.MyGym.Logic.Tutorial.Anchors
{
    public class TrainersButtonAnchor : TutorialAnchor
    {
    }
}
