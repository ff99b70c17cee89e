// Stand-in for the Unity engine (UnityEngine): Application, the facts about the running player
// (paths, platform, version, names) and Quit/OpenURL, which are only logged and flagged here.
// Version, product and company names are those the player's own assembly declares (<Version>,
// <Product>, <Company> in its project; the application identifier as
// [assembly: AssemblyMetadata("ApplicationIdentifier", ...)]), as Unity reads them from the
// player settings; the system language is the one of the current UI culture.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using UnityEngine.Headless;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8,
        Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7,
        Danish = 8, Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15,
        Greek = 16, Hebrew = 17, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22,
        Korean = 23, Latvian = 24, Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29,
        Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36,
        Turkish = 37, Ukrainian = 38, Vietnamese = 39, Unknown = 42
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        static string Env(string name, string fallback)
        {
            var v = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        static string Home { get { return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile); } }

        public static string persistentDataPath
        {
            get
            {
                // Unity on Linux uses a folder under the user's config directory, named by company
                // and product. Here the path is MYGYM_PERSISTENT_DATA_PATH or a fixed folder under
                // the home directory, and it is created on each read.
                var p = Env("MYGYM_PERSISTENT_DATA_PATH", Path.Combine(Home, ".local", "share", "MyGym"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string temporaryCachePath
        {
            get
            {
                var p = Env("MYGYM_CACHE_PATH", Path.Combine(Home, ".cache", "MyGym"));
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        /// <summary>
        /// Fixed here whatever the host, while Unity reports the platform the player actually runs
        /// on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>False while the player is paused (Engine.Pause).</summary>
        public static bool isFocused { get; internal set; } = true;

        static Assembly Player { get { return Assembly.GetEntryAssembly() ?? typeof(Application).Assembly; } }
        static T Attr<T>() where T : Attribute { return Player.GetCustomAttribute<T>(); }

        public static string version
        {
            get
            {
                var v = Attr<AssemblyInformationalVersionAttribute>()?.InformationalVersion;
                if (!string.IsNullOrEmpty(v)) return v.Split('+')[0];
                return Player.GetName().Version?.ToString() ?? "";
            }
        }
        public static string productName { get { return Attr<AssemblyProductAttribute>()?.Product ?? Player.GetName().Name; } }
        public static string companyName { get { return Attr<AssemblyCompanyAttribute>()?.Company ?? ""; } }
        public static string identifier
        {
            get
            {
                var m = Player.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "ApplicationIdentifier");
                return m?.Value ?? Player.GetName().Name;
            }
        }

        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture) culture = culture.Parent;
                SystemLanguage l;
                return Enum.TryParse(culture.EnglishName.Split(' ')[0], out l) ? l : SystemLanguage.Unknown;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability
        {
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static event Action quitting;
        internal static void RaiseQuitting() { quitting?.Invoke(); }

        public static void Quit()
        {
            // Unity closes the player; here the call only prints a line and sets
            // Engine.QuitRequested.
            Console.Out.WriteLine("Application.Quit()");
            Engine.QuitRequested = true;
        }
        /// <summary>
        /// The exit code is dropped here, unlike Unity, which ends the player with it.
        /// </summary>
        public static void Quit(int exitCode) { Quit(); }

        /// <summary>
        /// Only printed here; Unity opens the URL in the default browser.
        /// </summary>
        public static void OpenURL(string url) { Console.Out.WriteLine("Application.OpenURL: " + url); }

        /// <summary>No advertising id in a headless player: the request does not start (false).</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            return false;
        }
    }
}
