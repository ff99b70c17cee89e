/*
 * Core player profile numbers, namely currencies, level, experience and a fatigue timer, plus a
 * container that groups the profile with storage and advertisement data for persistence. Both
 * profile constructors create the fatigue timer, so it is never null after construction. The
 * parameterless one is the one Json.NET uses.
 */
using Newtonsoft.Json;
using GalraLio.MyGym.Core.Advertisements;
using GalraLio.MyGym.Core.Timer;
using GalraLio.MyGym.Logic.Serialization;

namespace GalraLio.MyGym.Data.PlayerProfile
{
    /// <summary>
    /// Has no JsonObject attribute, so Json.NET uses its default opt-out mode and writes every
    /// public field.
    /// </summary>
    public class PlayerProfileData
	{
		/// <summary>
		/// A fresh profile starts with 200 coins, 10 fitBucks and level 1.
		/// </summary>
		public int coins = 200;
		public int fitBucks = 10;
		public int fitPoints;
		public int level = 1;
		public int experience;
		/// <summary>Progress within the current level, from 0 to 1.</summary>
		public float experienceFract;
		public TimerFloat fatigue;
		public bool alreadyRateUs;
		public bool wasConnectToFacebook;

		//=============================================================================================================
		public PlayerProfileData(float fatigueTimeSeconds)
		{
			fatigue = new TimerFloat(fatigueTimeSeconds);
		}

		//=============================================================================================================
		[JsonConstructor]
		public PlayerProfileData()
		{
			fatigue = new TimerFloat(0f);
		}

		//=============================================================================================================
		public override string ToString()
		{
            // Lists only coins, fitBucks, fitPoints, level and experience.
            return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}", "coins", coins, "fitBucks", fitBucks, "fitPoints", fitPoints, "level", level, "experience", experience);
        }
	}

	//=================================================================================================================
	public class PlayerProfilePersistentData
	{
		/// <summary>
		/// All three parts start null and are filled in only by whoever builds the container.
		/// </summary>
		public PlayerProfileData data = null;
		public StorageData storageData = null;
		public AdvertisementsData adverticementsData = null;
		
		public PlayerProfilePersistentData()
		{
			
		}
	}

}
