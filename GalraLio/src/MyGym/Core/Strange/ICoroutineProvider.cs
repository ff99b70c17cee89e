/*
 * Starts and stops Unity coroutines, registers actions to run on Update or LateUpdate, and invokes
 * an action after an optional delay.
 */
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange
{
	public interface ICoroutineProvider
	{
		Coroutine StartCoroutine (IEnumerator routine);

		void StopCoroutine (Coroutine routine);

		void StopCoroutine (IEnumerator routine);

		void PerformOnUpdate (System.Action routine);

		void PerformOnLateUpdate (System.Action routine);

		void StopAction (System.Action action);

		void DelayedInvoke (System.Action action, float delay = 0f);
	}
}
