/*
 * Turns config text into typed values: object arrays, dictionaries keyed by a simple or composite
 * key, or a single JSON-parsed value. The new() constraints require parameterless constructors on
 * the element types and on composite keys.
 */
using System.Collections.Generic;
using Galralio.Base;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
	public interface IConfigParser
	{
		T[] ParseStringToObjects<T>(string text) where T : new();
		Dictionary<TKey, T> ParseStringToDictionary<TKey, T>(string text) where T : new();

		T ParseJson<T>(string text);
		Dictionary<TKey, T> ParseStringToDictionaryWithCompositeKey<TKey, T>(string text) where TKey : new() where T : new();
	}
}
