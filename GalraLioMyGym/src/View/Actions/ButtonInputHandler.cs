/*
 * Polls named virtual input buttons each frame and fires UnityEvents for held, pressed and
 * released states. It also dispatches the injected cancel signal when a button named exactly
 * "Cancel" is released. Start switches the component off when no usable name is listed or all
 * three events are null. Each event fires at most once per frame, for the first matching name.
 */
using System;
using GalraLio.InspectorHelpers;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;
using UnityEngine.Events;

namespace GalraLio.MyGym.View.Actions
{
	[AddComponentMenu("Kingdom/View/Actions/Button Input Handler")]
	public class ButtonInputHandler : strange.extensions.mediation.impl.View
	{
		[Inject] public CancelButtonPressed CancelButtonPressed { get; set; }

		[ReorderableList]
		[Tooltip("Virtual button names to handle. See Input module for details.")] public string[] buttonNames;

		public UnityEvent onButtonHeld;

		public UnityEvent onButtonDown;

		public UnityEvent onButtonUp;

		protected override void Start()
		{
			base.Start();

			if (!IsButtonListValid())
			{
				enabled = false;
			}

			var isEmpty = onButtonHeld == null && onButtonDown == null && onButtonUp == null;
			if (isEmpty)
			{
				enabled = false;
			}
		}

		private void Update()
		{
			if (buttonNames == null || buttonNames.Length == 0)
			{
				return;
			}
			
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
						// The dispatch comes after the onButtonUp invoke, and releasing any other
						// listed name does not dispatch.
						if (buttonName == "Cancel")
						{
							CancelButtonPressed.Dispatch();
						}
						
						break;
					}
				}
			}
		}

		private bool IsButtonListValid()
		{
			// At least one entry must be neither null nor empty, so { "", null } fails and
			// disables the component.
			return buttonNames != null && buttonNames.Length != 0 && Array.Exists(buttonNames, i => i != null && i != string.Empty);
		}
	}
}
