/*
 * Each frame, invokes onKeyHeld, onKeyDown and onKeyUp at most once each when any listed key is
 * held, pressed or released. Start disables the component unless some listed key is not
 * KeyCode.None and at least one event is assigned.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions
{
	[AddComponentMenu("Kingdom/View/Actions/Key Input Handler")]
	public class KeyInputHandler : MonoBehaviour
	{
		public KeyCode[] keyCodes;
		public UnityEvent onKeyHeld;
		public UnityEvent onKeyDown;
		public UnityEvent onKeyUp;

		// Start is called before the first frame update
		private void Start()
		{
			if (!IsKeyListValid() || (onKeyHeld == null && onKeyDown == null && onKeyUp == null))
			{
				enabled = false;
			}
		}


		// Update is called once per frame
		private void Update()
		{
			if (keyCodes != null && keyCodes.Length > 0)
			{
				if (onKeyHeld != null)
				{
					foreach (var keyCode in keyCodes)
					{
						if (Input.GetKey(keyCode))
						{
							onKeyHeld.Invoke();
							break;
						}
					}
				}

				if (onKeyDown != null)
				{
					foreach (var keyCode in keyCodes)
					{
						if (Input.GetKeyDown(keyCode))
						{
							onKeyDown.Invoke();
							break;
						}
					}
				}

				if (onKeyUp != null)
				{
					foreach (var keyCode in keyCodes)
					{
						if (Input.GetKeyUp(keyCode))
						{
							onKeyUp.Invoke();
							break;
						}
					}
				}
			}
		}

		private bool IsKeyListValid()
		{
			// Entries of KeyCode.None alone don't count; e.g. {None, Space} passes and {None}
			// fails.
			return keyCodes != null && keyCodes.Length > 0 && Array.Exists(keyCodes, i => i != KeyCode.None);
		}
	}
}
