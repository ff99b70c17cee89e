/*
 * Serves localization text from TextAssets loaded through Resources under BalanceTables. One asset
 * supplies the language list and another supplies the localized strings.
 */
using UnityEngine;

namespace GalraLio.MyGym.Data.Localization
{
    public class DataTablesLocalizationDataProvider : ILocalizationDataProvider
    {
        public const string Name = "DataTables";
        
        public string LanguagesData 
        { 
            get
            {
                // Each read loads the asset again. A missing asset logs an error and returns null,
                // so callers must handle null.
                var resource = Resources.Load<TextAsset>("BalanceTables/LocalizationLanguages");
                if (resource != null)
                {
                    return resource.text;
                }
                
                Debug.LogError($"Cannot load resource: '{"BalanceTables/LocalizationLanguages"}'.");
                return null;
            }
        }

        public string LocalizationData 
        { 
            get
            {
                var resource = Resources.Load<TextAsset>("BalanceTables/Localization");
                if (resource != null)
                {
                    return resource.text;
                }
                
                Debug.LogError($"Cannot load resource: '{"BalanceTables/Localization"}'.");
                return null;
            }
        }
    }
}
