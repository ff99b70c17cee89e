/*
 * Each frame, turns a press of the "Cancel" virtual button into the injected cancel signal, and a
 * press of the O key into the tutorials-finished signal.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
	public class KeyListener : strange.extensions.mediation.impl.View
	{
		[Inject] public CancelButtonPressed CancelButtonPressed { get; set; }
		[Inject] public InitialTutorialsFinished InitialTutorialsFinished { get; set; }
		
		[UsedImplicitly]
		public void Update()
		{
			if (Input.GetButtonDown("Cancel"))
			{
				CancelButtonPressed.Dispatch();
			}

			if (Input.GetKeyDown(KeyCode.O))
			{
				InitialTutorialsFinished.Dispatch();
			}
		}
	}
}
