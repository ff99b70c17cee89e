using System.Threading.Tasks;
using GalraLio.MyGym.Core.Social;

namespace GalraLio.MyGym.Logic.Core.Saves.Conflicts
{
	public interface ISocialConflictSolver
	{
		/// <summary>
		/// The conflicting save arrives as a string together with its network and the player's id
		/// there; the result tells whether the conflict was resolved.
		/// </summary>
		Task<bool> SolveSocialConflict(SocialNetworkType conflictedSocialNetwork, string conflictedSave, string idInNetwork);
	}
}
