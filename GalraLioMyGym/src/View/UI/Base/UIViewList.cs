using GalraLio.MyGym.View.UI.WindowTypes;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// A list that lives inside a window rather than being one: its items go under the root it
    /// is given, and the window manager never opens it by kind.
    /// </summary>
    public class UIViewList<T> : UIBaseViewList<T> where T : UIBaseViewListItem
    {
        public override WindowType Type => new OtherWindowType();

        public void setRoot(Transform root)
        {
            itemsRoot = root;
        }

        /// <summary>
        /// The index-th shown item.
        /// </summary>
        public T this[int index] => items[index];

        /// <summary>
        /// Number of shown items.
        /// </summary>
        public int Count() => items.Count;
    }
}
