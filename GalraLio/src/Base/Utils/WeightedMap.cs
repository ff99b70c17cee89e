using System;
using System.Collections.Generic;
using System.Linq;

namespace Galralio.Base.Utils
{
    /// <summary>
    /// Picks values at random, each with a chance proportional to its weight. A value added
    /// again gets the new weight added to its old one; values of zero weight are never picked.
    /// </summary>
    public class WeightedMap<T> : IProbabilityMap<T>
    {
        public const int DefaultWeight = 1;

        private readonly Random random;
        private readonly List<KeyValuePair<T, int>> entries = new List<KeyValuePair<T, int>>();

        public WeightedMap(Random random)
        {
            this.random = random ?? new Random();
        }

        public WeightedMap() : this(new Random())
        {
        }

        public IEnumerable<T> Values => entries.Select(e => e.Key);

        public void Add(T t) => Add(t, DefaultWeight);

        public void Add(T t, int weight)
        {
            if (weight < 0)
                throw new ArgumentOutOfRangeException(nameof(weight), "A weight cannot be negative.");
            int index = entries.FindIndex(e => EqualityComparer<T>.Default.Equals(e.Key, t));
            if (index >= 0)
                entries[index] = new KeyValuePair<T, int>(t, entries[index].Value + weight);
            else
                entries.Add(new KeyValuePair<T, int>(t, weight));
        }

        public void Remove(T t) => entries.RemoveAll(e => EqualityComparer<T>.Default.Equals(e.Key, t));

        public void Clear() => entries.Clear();

        /// <summary>A random value; throws when no value has a weight above zero.</summary>
        public T Get()
        {
            int total = entries.Sum(e => e.Value);
            if (total <= 0)
                throw new InvalidOperationException("The map holds no value that can be picked.");

            int roll = random.Next(total);
            foreach (var entry in entries)
            {
                if (roll < entry.Value)
                    return entry.Key;
                roll -= entry.Value;
            }
            return entries[entries.Count - 1].Key;
        }
    }
}
