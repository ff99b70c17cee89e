/*
 * Draws weighted values from a WeightedMap, skipping any value listed through Exclude until Reset
 * clears the list.
 */
using System.Collections.Generic;
using System.Linq;

namespace Galralio.Base.Utils
{
    public class RandomPicker<T>
    {
        private WeightedMap<T> map;
        private readonly List<T> excluded = new List<T>();

        public RandomPicker(WeightedMap<T> map)
        {
            this.map = map;
        }

        public void Exclude(T t)
        {
            excluded.Add(t);
        }

        public void Reset()
        {
            excluded.Clear();
        }

        public T Get()
        {
            T picked;
            // Keeps redrawing until a value outside the excluded list appears, so the loop ends
            // only if the map can return at least one such value.
            do
            {
                picked = map.Get();
            } while (excluded.Contains(picked));
            return picked;
        }
    }
}
