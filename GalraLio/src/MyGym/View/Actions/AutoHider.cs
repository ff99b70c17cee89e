/*
 * Shows or hides every child Renderer and Collider depending on which side of a set of planes the
 * main camera is on. Init builds one plane through the object for each angle in directions and
 * collects the children. In play mode, Update re-evaluates only when the camera moves. In edit
 * mode it rebuilds the planes whenever the object moves or turns. Start and OnDisable apply
 * SetState(!invert).
 */
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	[AddComponentMenu("Kingdom/View/Actions/Auto Hider")]
	public class AutoHider : MonoBehaviour
	{
		public float[] directions;
		public bool invert;
		
		private Vector3 cachedOwnPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		private Quaternion cachedOwnRotation = new Quaternion(0.0f, 0.0f, 0.0f, -1.0f);
		private Vector3 cachedCameraPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		
		private Plane[] planes;
		private Renderer[] renderers;
		private Collider[] colliders;

		/// <summary>
		/// Null forces the next play-mode Update to compute and apply visibility even if the camera
		/// has not moved.
		/// </summary>
		private bool? wasVisible;
		
		private void Start()
		{
			planes = null;
			if (Init() == false)
			{
				if (Application.isPlaying == true)
				{
					enabled = false;
				}
			}

			if (Application.isPlaying == true)
			{
				SetState(!invert);
			}
		}

		private void OnDisable()
		{
			wasVisible = null;
			if (Application.isPlaying == true)
			{
				SetState(!invert);
			}
		}

		private void OnEnable()
		{
			planes = null;
			Init();
		}

		private void Update()
		{
			if (Application.isPlaying == false)
			{
				if (cachedOwnPosition != transform.position || cachedOwnRotation != transform.rotation)
				{
					planes = null;
					if (Init() == false)
					{
						if (Application.isPlaying == true)
						{
							enabled = false;
						}
					}
				}
			}

			if (Application.isPlaying == true)
			{
				if (planes != null && planes.Length > 0)
				{
					if (renderers != null || colliders != null)
					{
						var cameraPosition = Camera.main.transform.position;
						if(wasVisible == null || cachedCameraPosition != cameraPosition)
						{
							var result = CalculateVisibility(cameraPosition);
							
							if(wasVisible == null || wasVisible.Value != result)
							{
								SetState(result);
								wasVisible = result;
							}

							cachedCameraPosition = cameraPosition;
						}

						return;
					}
				}
				
				// Reached when there are no planes or neither array was collected, so play-mode
				// checks stop until the component is re-enabled.
				enabled = false;
			}
		}

		private bool Init()
		{
			cachedOwnPosition = transform.position;
			cachedOwnRotation = transform.rotation;

			if (directions != null && directions.Length > 0)
			{
				planes = new Plane[directions.Length];
				
				for (var i = 0; i < directions.Length; i++)
				{
					// Turns the back vector by the angle around world up, then by the object's
					// rotation; e.g. angle 0 with no rotation gives the normal (0,0,-1).
					var normal = (transform.rotation * Quaternion.AngleAxis(directions[i], Vector3.up) * Vector3.back).normalized;
					planes[i] = new Plane(normal, transform.position);
				}

				renderers = GetComponentsInChildren<Renderer>(true);
				colliders = GetComponentsInChildren<Collider>(true);

				// False when there are no child renderers even if colliders exist, which makes
				// Start disable the component in play mode.
				return planes != null && planes.Length > 0 && renderers != null && renderers.Length > 0;
			}

			return false;
		}

		private bool CalculateVisibility(Vector3 cameraPosition)
		{
			var result = false;
			foreach (var plane in planes)
			{
				// Visible if the camera is off the normal's side of any plane; e.g. with the
				// object at the origin, no rotation and directions {0}, a camera at z = 10 shows
				// it and one at z = -10 hides it.
				result |= !plane.GetSide(cameraPosition);
			}

			result ^= invert;
			return result;
		}

		private void SetState(bool state)
		{
			if (renderers != null)
			{
				foreach (var renderer in renderers)
				{
					renderer.enabled = state;
				}
			}
			
			if (colliders != null)
			{
				foreach (var collider in colliders)
				{
					collider.enabled = state;
				}
			}
		}
	}
}
