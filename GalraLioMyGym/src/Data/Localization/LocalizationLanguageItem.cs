namespace GalraLio.MyGym.Data.Localization
{
    /// <summary>
    /// One row of the language list (BalanceTables/LocalizationLanguages): the language's
    /// system name (as Unity's SystemLanguage, e.g. "English"), the id of its column in the
    /// localization table (e.g. "eng"), its flag icon and its own name.
    /// </summary>
    public class LocalizationLanguageItem
    {
        public string languageId;
        public string localizationId;
        public string iconId;
        public string name;
    }
}
