/*
 * Scriptable asset that, on Install, instantiates each configured prefab under the scene object
 * found by its path and marks the copy's name as module-installed.
 */
namespace GalraLio.MyGym.Modules
{
    using InspectorHelpers;
    using JetBrains.Annotations;
    using UnityEngine;

    [CreateAssetMenu]
	public class SceneObjectInstaller : ScriptableObject
	{
		[SerializeField, EditorAssigned, ReorderableList]
		private ObjectPlacement[] objects;

		public void Install()
		{
			foreach (var obj in objects) {
				// GameObject.Find matches only active objects.
				var parent = GameObject.Find(obj.Path);
				var instance = Instantiate(obj.GameObject, parent.transform);
				instance.name = $"{obj.GameObject.name} [Module-installed]";
			}
		}

		[System.Serializable]
		private class ObjectPlacement
		{
			public string Path;
			public GameObject GameObject;
		}
	}
}
