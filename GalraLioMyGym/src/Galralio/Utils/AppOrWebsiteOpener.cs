/*
 * Opens a profile either in its app via a URL scheme or on its website, building each link as a
 * prefix plus IdToOpen. The Facebook and Instagram factories fill in both prefixes but leave
 * TryToOpenApp false, so OpenAsync goes straight to the website unless the caller sets it.
 */
using System.Threading.Tasks;
using GalraLio.MyGym;
using UnityEngine;

namespace GalraLio.Utils
{
    public class AppOrWebsiteOpener
    {
        public static AppOrWebsiteOpener Facebook(string id) => new AppOrWebsiteOpener {
            IdToOpen = id,
            AppPrefix = "fb://page/?id=",
            WebSitePrefix = "https://www.facebook.com/"
        };

        public static AppOrWebsiteOpener Instagram(string id) => new AppOrWebsiteOpener {
            IdToOpen = id,
            AppPrefix = "instagram://user?username=",
            WebSitePrefix = "https://www.instagram.com/"
        };

        public string AppPrefix { get; set; }
        public string WebSitePrefix { get; set; }
        public string IdToOpen { get; set; }
        public bool TryToOpenApp { get; set; }

        public async Task<bool> OpenAsync()
        {
            if (!TryToOpenApp)
            {
                OpenWebsite();
                return false;
            }

            OpenApp();
            await 1;

            // If the application still has focus after the await, the app link is treated as not
            // handled and the website opens instead; true is returned only when focus was lost.
            if (Application.isFocused)
            {
                OpenWebsite();
                return false;
            }

            return true;
        }

        private void OpenWebsite()
        {
            Application.OpenURL(string.Format("{0}{1}", WebSitePrefix, IdToOpen));
        }

        private void OpenApp()
        {
            Application.OpenURL(string.Format("{0}{1}", AppPrefix, IdToOpen));
        }
    }
}
