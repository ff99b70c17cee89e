using System;
using System.Collections.Generic;

namespace GalraLio.MyGym.Core.Collections
{
    /// <summary>
    /// A one-to-one map that can be looked up from either side. Each first and each second value
    /// appears in at most one pair.
    /// </summary>
    public class BiDictionaryOneToOne<TFirst, TSecond>
    {
        private readonly Dictionary<TFirst, TSecond> firstToSecond = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> secondToFirst = new Dictionary<TSecond, TFirst>();

        /// <summary>
        /// Adds a pair. Throws ArgumentException if either value is already in a pair.
        /// </summary>
        public void Add(TFirst first, TSecond second)
        {
            if (firstToSecond.ContainsKey(first) || secondToFirst.ContainsKey(second))
                throw new ArgumentException("Duplicate first or second");

            firstToSecond.Add(first, second);
            secondToFirst.Add(second, first);
        }

        public bool TryGetByFirst(TFirst first, out TSecond second)
        {
            return firstToSecond.TryGetValue(first, out second);
        }

        public bool TryGetBySecond(TSecond second, out TFirst first)
        {
            return secondToFirst.TryGetValue(second, out first);
        }
    }
}
