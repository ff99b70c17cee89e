namespace GalraLio
{
    /// <summary>
    /// The game's access to the player preferences store; forwards to UnityEngine.PlayerPrefs.
    /// Game code under the GalraLio namespace reaches this class by the plain name PlayerPrefs.
    /// </summary>
    public static class PlayerPrefs
    {
        public static bool HasKey(string key) => UnityEngine.PlayerPrefs.HasKey(key);

        public static string GetString(string key) => UnityEngine.PlayerPrefs.GetString(key);

        public static void SetString(string key, string value) => UnityEngine.PlayerPrefs.SetString(key, value);

        public static int GetInt(string key, int defaultValue = 0) => UnityEngine.PlayerPrefs.GetInt(key, defaultValue);

        public static void SetInt(string key, int value) => UnityEngine.PlayerPrefs.SetInt(key, value);

        public static void DeleteAll() => UnityEngine.PlayerPrefs.DeleteAll();

        public static void Save() => UnityEngine.PlayerPrefs.Save();
    }
}
