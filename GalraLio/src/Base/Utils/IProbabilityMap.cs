/*
 * Contract for a generic collection whose items can carry an int weight; Get hands back one item.
 */
using System.Collections.Generic;

namespace Galralio.Base.Utils
{
	public interface IProbabilityMap<T>
	{
		void Add(T t, int weight);
		void Add(T t);
		void Remove(T t);
		void Clear();
		T Get();
		IEnumerable<T> Values { get; }
	}
}
