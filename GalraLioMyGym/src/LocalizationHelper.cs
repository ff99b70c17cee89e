/*
 * Fills the sibling Text with the localized string for localizationKey on every enable and
 * whenever the key property is set.
 */
using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("UI/Localization Helper", 11)]
[RequireComponent(typeof (Text))]
public class LocalizationHelper : MonoBehaviour
{
	[SerializeField] protected string localizationKey;

	private Text cachedTextComponent;

	public string localizationKeyString
	{
		get { return localizationKey; }

		set
		{
			localizationKey = value;
			UpdateLocalizationText ();
		}
	}

	private void Awake ()
	{
		cachedTextComponent = GetComponent<Text>();
	}
	
	private void OnEnable()
	{
		UpdateLocalizationText();
	}

	private void UpdateLocalizationText()
	{
		// A key set before Awake has cached the Text, or a null or empty key, leaves the text
		// unchanged.
		if (cachedTextComponent != null && localizationKey != null && localizationKey != string.Empty)
		{
			cachedTextComponent.text = GetLocalized();
		}
	}

	private string GetLocalized ()
	{
		return Loc.Get(localizationKey);
	}
}
