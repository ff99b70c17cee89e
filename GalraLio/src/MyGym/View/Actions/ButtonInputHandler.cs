/*
 * Checks each frame whether any named virtual input button is held, pressed or released, and
 * raises the matching UnityEvents. Each event fires at most once per frame, even when several
 * listed buttons match. A release of the button named "Cancel" also dispatches the injected
 * CancelButtonPressed signal after onButtonUp. Start disables the component when no usable name is
 * listed or no event is assigned.
 */
using System;
using GalraLio.InspectorHelpers;
using JetBrains.Annotations;
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions
{
	[AddComponentMenu("Kingdom/View/Actions/Button Input Handler")]
	public class ButtonInputHandler : strange.extensions.mediation.impl.View
	{
		[Tooltip("Virtual button names to handle. See Input module for details.")]
		[ReorderableList]
		public string[] buttonNames;

		public UnityEvent onButtonHeld;
		public UnityEvent onButtonDown;
		public UnityEvent onButtonUp;
		
		#region Strange
		
		[Inject]
		public CancelButtonPressed CancelButtonPressed { get; set; }
		
		#endregion
		
		// Start is called before the first frame update
		protected override void Start()
		{
			base.Start();
			if (!IsButtonListValid() || (onButtonHeld == null && onButtonDown == null && onButtonUp == null))
			{
				enabled = false;
			}
		}


		// Update is called once per frame
		private void Update()
		{
			if (buttonNames != null && buttonNames.Length > 0)
			{
				if (onButtonHeld != null)
				{
					foreach (var buttonName in buttonNames)
					{
						if (string.IsNullOrEmpty(buttonName)) continue;
						if (Input.GetButton(buttonName))
						{
							onButtonHeld.Invoke();
							break;
						}
					}
				}

				if (onButtonDown != null)
				{
					foreach (var buttonName in buttonNames)
					{
						if (string.IsNullOrEmpty(buttonName)) continue;
						if (Input.GetButtonDown(buttonName))
						{
							onButtonDown.Invoke();
							break;
						}
					}
				}

				if (onButtonUp != null)
				{
					foreach (var buttonName in buttonNames)
					{
						if (string.IsNullOrEmpty(buttonName)) continue;
						if (Input.GetButtonUp(buttonName))
						{
							onButtonUp.Invoke();
							
							// This check sits only inside the onButtonUp loop, so with onButtonUp
							// null a Cancel release never dispatches the signal.
							if (buttonName == "Cancel")
							{
								CancelButtonPressed.Dispatch();
							}

							break;
						}
					}
				}
			}
		}

		private bool IsButtonListValid()
		{
			// True when at least one entry is neither null nor empty; e.g. {"", "Jump"} passes and
			// {"", null} fails.
			return buttonNames != null && buttonNames.Length > 0 && Array.Exists(buttonNames, i => i != null && i != string.Empty);
		}
	}
}
