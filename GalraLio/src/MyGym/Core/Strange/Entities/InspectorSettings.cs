/*
 * Once constructed, Prepare loads the ScriptableObject at Resources path Settings/<type name of T>
 * into Data. If the asset is absent, Data stays null and an error is logged.
 */
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities {
    public class InspectorSettings<T> where T : ScriptableObject {
        public T Data { get; private set; }

        [PostConstruct]
        public void Prepare() {
            var settingsPath = $"Settings/{typeof(T).Name}";
            Data = Resources.Load<T>(settingsPath);
            if (Data == null) {
                Debug.LogError($"Error while loading settings from path {settingsPath}");
            }
        }
    }
}
