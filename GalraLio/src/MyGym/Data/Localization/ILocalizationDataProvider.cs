/*
 * Supplies the languages data and the localization data as two raw strings.
 */
namespace GalraLio.MyGym.Data.Localization
{
	public interface ILocalizationDataProvider
	{
		string LanguagesData { get; }

		string LocalizationData { get; }
	}
}
