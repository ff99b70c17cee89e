/*
 * Supplies the list of tutorial cut scenes.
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
