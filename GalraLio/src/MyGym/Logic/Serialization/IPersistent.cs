/*
 * Typed persistence: serializes to a component save and deserializes from one, reporting success
 * as a bool.
 */
using GalraLio.MyGym.Logic.Core.Saves.Data.Components;

namespace GalraLio.MyGym.Logic.Serialization
{
	public interface IPersistent<T> : IPersistent
			where T : IComponentSave
	{
		T Serialize();
		bool Deserialize(T obj);
	}
}
