/*
 * Supplies the cut scenes as a list of CutScene objects.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.Tutorial.CutScenes;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
    public interface ICutScenesProvider
    {
        List<CutScene> GetCutScenes();
    }
}
