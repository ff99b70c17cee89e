using UnityEngine;

namespace GalraLio.MyGym.View.UI {
    public static class Icons {
        /// <summary>
        /// Loaded once on first access to Icons; a missing asset leaves its property null.
        /// </summary>
        static Icons() {
            GlobalView = Load<GlobalViewIcons>();
            General = Load<GeneralIcons>();
            Currencies = Load<CurrencyIcons>();
        }

        public static GlobalViewIcons GlobalView { get; private set; }

        /// <summary>Loaded from Resources/UI/Icons/GeneralIcons; null if that asset is missing.</summary>
        public static GeneralIcons General { get; private set; }

        /// <summary>Loaded from Resources/UI/Icons/CurrencyIcons; null if that asset is missing.</summary>
        public static CurrencyIcons Currencies { get; private set; }

        private static T Load<T>() where T : Object {
            return Resources.Load<T>(string.Format("UI/Icons/{0}", typeof(T).Name));
        }
    }
}
