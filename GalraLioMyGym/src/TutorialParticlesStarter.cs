/*
 * Activates each particle GameObject. After AutoStopTime seconds it disables their emission if
 * needStop is set, then calls onStopEmission.
 */
using UnityEngine;
using System;
using System.Collections;

public class TutorialParticlesStarter : MonoBehaviour {
    public GameObject[] particleSystems;
    public float AutoStopTime = 1f;
	public bool needStop = true;
	public Action onStopEmission;

	public void PlayEffect()
	{
		StartCoroutine(AutoStop());
		foreach (var ps in particleSystems)
		{
			ps.SetActive(true);
		}
	}

	IEnumerator AutoStop()
	{
		yield return new WaitForSeconds(AutoStopTime);
		if (needStop)
		{
			foreach (var psGo in particleSystems)
			{
				// Each entry needs a ParticleSystem component for this lookup.
				var ps = psGo.GetComponent<ParticleSystem>();
				var emission = ps.emission;
				emission.enabled = false;
			}
		}
		if (onStopEmission != null)
			onStopEmission();
	}
}
