/*
 * Serves localization text from two TextAssets assigned in the Unity inspector, one for the
 * language list and one for the localized strings.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Localization
{
    public class InitialLocalizationDataProvider : MonoBehaviour, ILocalizationDataProvider
    {
        public const string Name = "Initial";

        /// <summary>
        /// A field left unassigned makes its property log an error and return null instead of text.
        /// </summary>
        [SerializeField] protected TextAsset languagesData;        
        [SerializeField] protected TextAsset localizationData;

        public string LanguagesData 
        { 
            get
            {
                if (languagesData != null)
                {
                    return languagesData.text;
                }
                
                Debug.LogError("Languages Data field is null!");
                return null;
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
                
                Debug.LogError("Localization Data field is null!");
                return null;
            }
        }
    }
}
