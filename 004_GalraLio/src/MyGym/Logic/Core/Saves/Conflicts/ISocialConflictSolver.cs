using GalraLio.MyGym.Core.SocialAPI;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
	public interface ISocialConflictSolver
	{
		/// <summary>
		/// The conflicting save arrives as a string together with its network.
		/// </summary>
		void SolveSocialConflict(string conflictedSave, NetworkType network);
	}
}
