/*
 * Removes its own GameObject on the first Update, using DestroyImmediate in edit mode, where
 * Destroy cannot be used, and Destroy in play.
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	internal class AutoDestroyer : MonoBehaviour
	{
	    private void Update()
	    {
	        if (Application.isEditor && !Application.isPlaying)
	        {
	            DestroyImmediate(gameObject);
	        }
	        else
	        {
	            Destroy(gameObject);
	        }
	    }
	}
}
