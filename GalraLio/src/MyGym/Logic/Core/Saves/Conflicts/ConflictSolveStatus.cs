namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
	/// <summary>
	/// BothCorrupted is separate from NotSolved, so neither save can be used in that case.
	/// </summary>
	public enum ConflictSolveStatus
	{
		Solved,
		NotSolved,
		BothCorrupted,
		/// <summary>Neither the local nor the remote save holds anything.</summary>
		BothEmpty
	}
}
