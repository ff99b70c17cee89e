/*
 * Loads a ScriptableObject of type T from Resources after injection. On success Data holds it and
 * OnLoaded runs; otherwise an error is logged and Data stays null.
 */
using GalraLio.MyGym.Data;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    public class InspectorSettings <T>
        where T : ScriptableObject
    {
        public virtual T Data { get; private set; }

        [PostConstruct]
        public void Prepare()    
        {
            // The path uses the type's short name, so a T named AudioSettings loads
            // Settings/AudioSettings.
            var path = string.Format("Settings/{0}", typeof(T).Name);
            
            this.Data = Resources.Load<T>(path);
            if(this.Data == null)
            {
                GalraLio.Debug.LogError(string.Format("Error while loading settings from path {0}", path));
            }
            else
            {
                OnLoaded();
            }
        }

        protected virtual void OnLoaded() { }
    }
}
