/*
 * An in-place insertion sort on an IList. Overloads take the default comparer, an IComparer or a
 * Comparison delegate, and all of them end in the Comparison version.
 */
using System;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    public static class IListExtension
    {
        /// <summary>
        /// Sorts by the items' own ordering (Comparer&lt;T&gt;.Default).
        /// </summary>
        public static void InsertionSort<T>(this IList<T> list)
        {
            InsertionSort(list, Comparer<T>.Default.Compare);
        }

        public static void InsertionSort<T>(this IList<T> list, IComparer<T> comparer)
        {
            InsertionSort(list, comparer.Compare);
        }
        
        public static void InsertionSort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list == null) throw new ArgumentNullException("list");
            if (comparison == null) throw new ArgumentNullException("comparison");
            
            var _count = list.Count;
            for (var _i = 1; _i < _count; ++_i)
            {
                var _value = list[_i];
                int _j;
                // Shifts only while the earlier item is strictly greater, so equal items keep
                // their order. For [3,1,2], 1 moves to the front and then 2 moves past 3, giving
                // [1,2,3].
                for (_j = _i - 1; _j >= 0 && comparison(list[_j], _value) > 0; --_j)
                {
                    list[_j + 1] = list[_j];
                }
                list[_j + 1] = _value;
            }
        }
    }
}
