/*
 * Sets the active state of every object with a given tag across all loaded scenes, taking the tag
 * and the state from an injected request. Each scene's root objects are checked first, and then
 * their tagged descendants.
 */
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    /// <summary>
    /// Holds the command's input. Tag is matched with Transform.CompareTag, and ActivationState is
    /// passed unchanged to every SetActive call.
    /// </summary>
    public class SetGameObjectActiveStateByTagRequest
    {
        public bool ActivationState { get; set; }
        public string Tag { get; set; }
    }
    
    public class SetGameObjectActiveStateByTagCommand : Command
    {
        [Inject]
        public SetGameObjectActiveStateByTagRequest Request { get; set; }

        public override void Execute()
        {
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                // Scenes that are invalid, or still loading or unloading, are skipped because
                // GetRootGameObjects needs a valid, loaded scene.
                if (!scene.IsValid() || !scene.isLoaded)
                {
                    continue;
                }
                var rootGameObjects = scene.GetRootGameObjects();
                foreach (var go in rootGameObjects)
                {
                    if (go.transform.CompareTag(Request.Tag))
                    {
                        go.SetActive(Request.ActivationState);
                    }
                
                    // Descendants are searched even when the root itself matched, so a tagged
                    // child under a tagged root is also set. The root is set before its children.
                    var childWithTags = go.transform.FindDeepChildsWithTag(Request.Tag);
                    foreach (var child in childWithTags)
                    {
                        child.SetActive(Request.ActivationState);   
                    }    
                }
            }
        }
    }
}
