/*
 * Draws values from a WeightedMap while skipping excluded ones; exclusions build up across calls
 * until Reset clears them.
 */
using System;
using System.Collections.Generic;

namespace Galralio.Base.Utils
{
    public class RandomPicker<T> 
    {
        readonly List<T> excluded = new List<T>();
        private WeightedMap<T> map;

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
            
            // The loop keeps redrawing until the map returns a value not in the list, so at least
            // one value the map can return must stay unexcluded.
            do
            {
                picked = map.Get();
            } 
            while(excluded.Contains(picked));
            
            return picked;
        }
    }
}
