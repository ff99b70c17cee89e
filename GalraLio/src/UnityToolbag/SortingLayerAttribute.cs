/*
 * PropertyAttribute with no data, applied to the sortinglLayer field of AutoSortingLayerOrdering.
 */
using UnityEngine;

namespace UnityToolbag
{
    public class SortingLayerAttribute : PropertyAttribute
    {
    }
}
