using UnityEngine;

namespace GalraLio.MyGym.View.UI {
    public static class Icons {
        /// <summary>
        /// Loaded once on first access to Icons; if the asset is missing, GlobalView is null.
        /// </summary>
        static Icons() {
            GlobalView = Load<GlobalViewIcons>();
        }

        public static GlobalViewIcons GlobalView { get; private set; }

        private static T Load<T>() where T : Object {
            return Resources.Load<T>(string.Format("UI/Icons/{0}", typeof(T).Name));
        }
    }
}
