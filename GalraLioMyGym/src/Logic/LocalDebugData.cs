using PlayerPrefs = GalraLio.PlayerPrefs;

namespace GalraLio.MyGym.Logic
{
    public class LocalDebugData
    {
        private static string noSaveKey = "dbgNoSave";
        private static string noPromoKey = "dbgNoPromo";
        private static string noTutorialsKey = "dbgNoTutorials";
        private static string shortExercisesKey = "dbgShortExercises";

        public static bool NoSaveMode
        {
            get
            {
                return GetValue(noSaveKey) == 0 ? false : true;
            }
            set
            {
                SetValue(noSaveKey, value ? 1 : 0);
            }
        }

        public static bool NoPromoMode
        {
            get
            {
                return GetValue(noPromoKey) == 0 ? false : true;
            }
            set
            {
                SetValue(noPromoKey, value ? 1 : 0);
            }
        }

        public static bool NoTutorialsMode
        {
            get
            {
                return GetValue(noTutorialsKey) == 0 ? false : true;
            }
            set
            {
                SetValue(noTutorialsKey, value ? 1 : 0);
            }
        }

        public static bool ShortSportsmenExercisesMode
        {
            get
            {
                return GetValue(shortExercisesKey) == 0 ? false : true;
            }
            set
            {
                SetValue(shortExercisesKey, value ? 1 : 0);
            }
        }

        private static void SetValue(string key, int value)
        {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            PlayerPrefs.SetInt(key, value);
#endif
        }

        private static int GetValue(string key)
        {
#if DEVELOPMENT_BUILD || UNITY_EDITOR
            return PlayerPrefs.GetInt(key, 0);
#else
            return 0;
#endif
        }
    }
}
