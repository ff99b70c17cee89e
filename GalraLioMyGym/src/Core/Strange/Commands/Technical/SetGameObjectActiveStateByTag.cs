/*
 * Sets the active state of every game object carrying a given tag across all loaded scenes. The
 * request carries the tag and the target state. The command walks the roots of each valid, loaded
 * scene, toggles a root whose tag matches, then toggles each tagged descendant returned by
 * FindDeepChildsWithTag.
 */
using strange.extensions.command.impl;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class SetGameObjectActiveStateByTagRequest
    {
        public bool ActivationState { get; set; }
        public string Tag { get; set; }
    }

    public class SetGameObjectActiveStateByTagCommand : Command
    {
        [Inject] public SetGameObjectActiveStateByTagRequest Request { get; set; }

        public override void Execute()
        {
            var sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; i++) {
                var scene = SceneManager.GetSceneAt(i);
                if (scene.IsValid() && scene.isLoaded) {
                    GameObject[] rootObjects = scene.GetRootGameObjects();
                    foreach (var rootObject in rootObjects) {
                        if (rootObject.transform.CompareTag(Request.Tag))
                            rootObject.SetActive(Request.ActivationState);
                        // Descendants are toggled even when their root was just deactivated, so
                        // their own active flags change as well.
                        foreach (var child in rootObject.transform.FindDeepChildsWithTag(Request.Tag)) {
                            child.SetActive(Request.ActivationState);
                        }
                    }
                    
                }
            }
        }
    }
}
