/*
 * Keeps a label in step with a slider, in the editor too. Enabling subscribes and writes the
 * current value, and disabling unsubscribes. Whole-number sliders show an integer, others show
 * `decimals` places, each followed by a space and the unit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
	[ExecuteInEditMode]
	public class SliderWithValue : MonoBehaviour
	{
		public Slider slider;
		public Text text;
		public string unit;
		public byte decimals = 2;

		void OnEnable ()
		{
			if (slider != null) {
				slider.onValueChanged.AddListener (ChangeValue);
				ChangeValue (slider.value);
			}
		}

		void OnDisable ()
		{
			if (slider != null) {
				slider.onValueChanged.RemoveListener (ChangeValue);
			}
		}

		private void ChangeValue (float value)
		{
			if (text != null) {
				if (slider.wholeNumbers)
					text.text = ((int)value).ToString ("d") + " " + unit;
				else
					text.text = value.ToString ("n" + decimals) + " " + unit;
			}
		}

	}
}
