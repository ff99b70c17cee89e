/*
 * Sequence helpers: a null filter, a lazy shuffle driven by a caller's Random, an in-place shuffle
 * using a shared static Random, and a random element pick using Unity's Random.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static class IEnumerableExtension
    {
        private static System.Random rng = new System.Random ();  

        /// <summary>
        /// The items that are not null, in their order.
        /// </summary>
        public static IEnumerable<T> NotNullOnly<T>(this IEnumerable<T> source) where T : class
        {
            return source.Where(item => item != null);
        }
        
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, Random rng)
        {
            var elements = source.ToArray();
            for (var i = elements.Length - 1; i >= 0; i--)
            {
                var swapIndex = rng.Next(i + 1);
                // A lazy Fisher–Yates shuffle: it picks from the unyielded slots 0..i, yields the
                // pick, and moves element i into that slot. For [a,b,c], picking 0 at i = 2 yields
                // a and leaves [c,b].
                yield return elements[swapIndex];
                elements[swapIndex] = elements[i];
            }
        }
        
        public static void Shuffle<T>(this IList<T> list)  
        {  
            var n = list.Count;  
            while (n > 1) {  
                n--;  
                int k = rng.Next(n + 1);  
                T value = list[k];  
                list[k] = list[n];  
                list[n] = value;
            }
        }

        public static T Random<T>(this IList<T> list)
        {
            // Range with int arguments excludes its max, so each index 0..Count−1 can come up. An
            // empty list gives index 0, which the indexer rejects.
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
