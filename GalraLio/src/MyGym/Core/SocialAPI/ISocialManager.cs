/*
 * Registry of social networks: lists the registered types, looks one up by NetworkType, and
 * filters the available ones by NetworkFeatures flags and, optionally, by login state.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Core.SocialAPI.Networks;

namespace GalraLio.MyGym.Core.SocialAPI
{
	public interface ISocialManager
	{
		IEnumerable<NetworkType> allRegisteredNetworkTypes { get; }

		void Initialize ();
		ISocialNetwork GetNetwork (NetworkType network);
		IEnumerable<ISocialNetwork> GetAvailableNetworks (bool onlyLoggedIn = false);
		IEnumerable<ISocialNetwork> GetAvailableNetworks (NetworkFeatures features, bool onlyLoggedIn = false);
	}
}
