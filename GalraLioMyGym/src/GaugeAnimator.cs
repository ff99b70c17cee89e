/*
 * Eases a slider toward Value each frame with a factor of 5 × deltaTime. It labels the value as a
 * floored percentage, or as Complete from 0.995 upward.
 */
using UnityEngine;
using UnityEngine.UI;

public class GaugeAnimator : MonoBehaviour {
	public Slider SliderToAnimate;
	public Text TextToAnimate;

	public float Value
	{
		get;
		set;
	}

	public bool valueAlreadySet = false;

	// Update is called once per frame
	void Update ()
	{
		var newValue = Mathf.Lerp (SliderToAnimate.value, Value, 5 * Time.deltaTime);

		
		// The first frame jumps straight to Value.
		if (!valueAlreadySet)
		{
			newValue = Value;
			valueAlreadySet = true;
		}
		
		SliderToAnimate.value = newValue;
		TextToAnimate.text = newValue < 0.995f ? Mathf.FloorToInt (newValue*100).ToString () + "%" : "Complete";


	}
}
