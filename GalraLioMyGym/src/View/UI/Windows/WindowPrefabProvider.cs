/*
 * Resolves a window type to a prefab loaded from the Resources "Windows" folder, choosing an A/B
 * test variant when the injected tester asks for one. After injection, Prepare loads every Window
 * prefab once and keeps only its name, type, variant key and default flag. It then asks Unity to
 * unload unused assets. Each request loads the chosen prefab again by name. The lookup tries the
 * tested variant, then the default variant, then any prefab of that type, and throws
 * NoSuchWindowFoundException when none exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Logic.Configs;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class WindowPrefabProvider: IWindowPrefabProvider
    {
        [Inject]
        public IAbTester AbTester { get; set; }

        /// <summary>
        /// Metadata for one window prefab. Key is null and IsDefaultVariant is true when the prefab
        /// has no AbTestingVariant component.
        /// </summary>
        private class WindowExtract
        {
            public string PrefabName { get; set; }
            public WindowType Type { get; set; }
            public string Key { get; set; }
            public bool IsDefaultVariant { get; set; }

            public static WindowExtract FromResource(Window windowObject)
            {
                return new WindowExtract()
                {
                    PrefabName = windowObject.name,
                    Type = windowObject.Type,
                    Key = windowObject.GetComponent<AbTestingVariant>()?.Key,
                    IsDefaultVariant = windowObject.GetComponent<AbTestingVariant>() == null || windowObject.GetComponent<AbTestingVariant>().IsDefault,
                };
            }
        }

        private List<WindowExtract> windowExtracts;
        private string pathPrefix = "Windows";

        /// <summary>
        /// Runs once after injection, and must run before GetWindowById because the list is filled
        /// here.
        /// </summary>
        [PostConstruct]
        public void Prepare()
        {
            var allWindows = Resources.LoadAll<Window>(pathPrefix);
            windowExtracts = new List<WindowExtract>(allWindows.Length);
            for (int i = 0; i < allWindows.Length; i++)
            {
                windowExtracts.Add(WindowExtract.FromResource(allWindows[i]));
            }
            Resources.UnloadUnusedAssets();
        }

        public Window GetWindowById(WindowType id)
        {
            // Under an active test, the prefab whose variant Key equals the tester's key is
            // picked; a missing match logs a warning and falls back to the default.
            if (AbTester.IsWindowTesting(id))
            {
                var key = AbTester.GetWindowKey(id);
                var selectedWindow = windowExtracts.FirstOrDefault(extract => extract.Type.Equals(id) && extract.Key == key);
                if (selectedWindow != null)
                {
                    return Resources.Load<Window>($"{pathPrefix}/{selectedWindow.PrefabName}");
                }
                else
                {
                    Debug.LogWarning($"Can not find {id} window with key {key}, returning default");
                    return DefaultWindow(id);
                }
            }
            else
            {
                return DefaultWindow(id);
            }
        }

        /// <summary>
        /// Takes the first default variant in load order. If there is none, it logs a warning and
        /// returns the first prefab of the type, so the result depends on load order.
        /// </summary>
        private Window DefaultWindow(WindowType id)
        {
            var defaultWindow = windowExtracts.FirstOrDefault(extract => extract.Type.Equals(id) && extract.IsDefaultVariant);
            if (defaultWindow != null)
            {
                return Resources.Load<Window>($"{pathPrefix}/{defaultWindow.PrefabName}");
            }
            else
            {
                Debug.LogWarning($"Can not find default variant for window {id}, result is undeterminated");
                var anyWindow = windowExtracts.FirstOrDefault(extract => extract.Type.Equals(id));
                if (anyWindow != null)
                {
                    return Resources.Load<Window>($"{pathPrefix}/{anyWindow.PrefabName}");
                }
                else throw new NoSuchWindowFoundException($"Cannot find any window widh type {id}");
            }
        }
    }

    /// <summary>
    /// Thrown by the lookup when no prefab of the requested type was found in the folder.
    /// </summary>
    [Serializable]
    public class NoSuchWindowFoundException : Exception
    {
        public NoSuchWindowFoundException() { }
        public NoSuchWindowFoundException(string message) : base(message) { }
        public NoSuchWindowFoundException(string message, Exception inner) : base(message, inner) { }
        protected NoSuchWindowFoundException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    }
}
