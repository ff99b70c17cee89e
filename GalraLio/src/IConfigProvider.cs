/// <summary>
/// Declares two lookups that each map a string key to a string.
/// </summary>
public interface IConfigProvider
{
	string GetConfigOf(string key);
	string GetMultiConfigOf(string key);
}
