/*
 * Supplies the list of tutorial sequences.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Logic.Scenarios.Tutorial
{
	public interface ITutorialsProvider
	{
		List<TutorialSequence> GetSequences();
	}
}
