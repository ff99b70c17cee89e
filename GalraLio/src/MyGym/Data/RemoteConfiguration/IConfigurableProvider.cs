/*
 * Collects objects to configure and exposes them as an untyped enumerable.
 */
using System.Collections.Generic;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
	public interface IConfigurableProvider
	{
		IEnumerable<object> Configurables { get; }
		void AddObjectToConfigure(object obj);
	}
}
