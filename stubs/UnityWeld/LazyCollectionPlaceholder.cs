// Stand-in for Unity-Weld (UnityWeld.Binding): the placeholder component that a lazily filled
// collection binding puts in its list for each item; the game only finds these components and
// reads their transforms.
using UnityEngine;

namespace UnityWeld.Binding
{
    public class LazyCollectionPlaceholder : MonoBehaviour
    {
    }
}
