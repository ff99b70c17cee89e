/*
 * Contract for a weighted collection that yields one item through Get, with items added with or
 * without an explicit int weight.
 */
namespace Galralio.Base.Utils
{
    using System.Collections.Generic;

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
