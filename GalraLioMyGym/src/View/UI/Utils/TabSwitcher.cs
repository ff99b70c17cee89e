/*
 * Activates at most one object from an editor-assigned list, chosen by index, and deactivates the
 * rest; with invert set, the index counts from the end.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.View.UI.Utils
{
	public class TabSwitcher : MonoBehaviour
	{
		[SerializeField, EditorAssigned]
		private List<GameObject> objects;
		
		[SerializeField, EditorAssigned]
		private bool invert;

		[Binding]
		public void Show(int index)
		{
			
			int count = objects.Count;
			for (int i = 0; i < count; i++)
			{
				// E.g. three objects with invert on and index 0: i = 0 maps to pos 2, so the last
				// object shows; an index out of range deactivates all.
				int pos = invert ? count - i - 1 : i;
				objects[pos].SetActive(i == index);
			}
		}
	}
}
