/*
 * Supplies localization text from two TextAssets assigned in the Unity inspector. Each property
 * returns its asset's text, or logs an error and returns null when the asset is unset.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Localization
{
	public class InitialLocalizationDataProvider : MonoBehaviour, ILocalizationDataProvider
	{
		public const string Name = "Initial";

		[SerializeField]
		protected TextAsset languagesData;

		[SerializeField]
		protected TextAsset localizationData;

		#region Interface ------> ILocalizationDataProvider
		public string LanguagesData
		{
			get
			{
				if (languagesData != null)
				{
					return languagesData.text;
				}
				else
				{
					Debug.LogError("Languages Data field is null!");

					return null;
				}
			}
		}

		public string LocalizationData
		{
			get
			{
				if (localizationData != null)
				{
					return localizationData.text;
				}
				else
				{
					Debug.LogError("Localization Data field is null!");

					return null;
				}
			}
		}
		#endregion Interface ------> ILocalizationDataProvider
	}
}
