/*
 * Hook that processes one property, given by reflection, on a given container object.
 */
using System.Reflection;

namespace GalraLio.MyGym.Data.RemoteConfiguration
{
	public interface IConfigPostProcessor
	{
		void Process(object container, PropertyInfo pi);
	}
}
