/*
 * List wrapper that raises CollectionChanged after Add, Insert, Remove, RemoveAt and Clear change
 * the inner List<T>, so bound views can follow its contents. The generic and non-generic IList
 * members share one inner list and raise the same events. The non-generic members cast each object
 * to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityWeld.Binding {
    public class ObservableList<T> : IList<T>, INotifyCollectionChanged, IList {
        public event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;

        private readonly List<T> innerList=new List<T>();

        public ObservableList() {

        }

        public ObservableList(IEnumerable<T> items) {
            innerList.AddRange(items);
        }

        public int IndexOf(T item) {
            return innerList.IndexOf(item);
        }

        public void Insert(int index, T item) {
            innerList.Insert(index, item);
            // The event fires after the change, so handlers already see the new contents.
            if (CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemAdded(item, index));
        }

        public void RemoveAt(int index) {
            // The item is read before removal so the event can report it. An out-of-range index
            // throws here, and no event is raised.
            T t = innerList[index];
            innerList.RemoveAt(index);
            if (CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemRemoved(t, index));
        }

        public T this[int index] {
            get {
                return innerList[index];
            }
            set {
                // Replacing an item through the indexer raises no event.
                innerList[index] = value;
            }
        }

        public void Add(T item) {
            // The count before adding is the new item's position, so adding to a 3-item list
            // reports index 3.
            int index = innerList.Count;
            innerList.Add(item);
            if (CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemAdded(item, index));
        }

        public void AddRange(IEnumerable<T> items) {
            // Items are added and announced one at a time, so a 5-item range raises 5 ItemAdded
            // events.
            foreach (T item in items) {
                Add(item);
            }
        }

        public void Clear() {
            // Items are copied before clearing so the Reset event can carry what was removed. An
            // empty list still raises Reset, with an empty array.
            var items = innerList.Cast<object>().ToArray();
            innerList.Clear();
            if (CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.Reset(items));
        }

        public bool Contains(T item) {
            return innerList.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            innerList.CopyTo(array, arrayIndex);
        }

        public int Count {
            get {
                return innerList.Count;
            }
        }

        public bool IsReadOnly {
            get {
                return false;
            }
        }

        public bool IsFixedSize {
            get { return true; }
        }

        public object SyncRoot {
            get { return this; }
        }

        public bool IsSynchronized {
            get { return false; }
        }

        object IList.this[int index] {
            get {
                return innerList[index];
            }
            set {
                innerList[index] = (T)value;
            }
        }

        public bool Remove(T item) {
            // The index is taken first because Remove drops the first equal item, which is the one
            // IndexOf finds. When the item is absent, no event is raised.
            int indexOf = innerList.IndexOf(item);
            bool itemRemoved = innerList.Remove(item);
            if (itemRemoved && CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemRemoved(item, indexOf));
            return itemRemoved;
        }

        public IEnumerator<T> GetEnumerator() {
            return innerList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return innerList.GetEnumerator();
        }

        public int Add(object item) {
            int index = innerList.Count;
            innerList.Add((T)item);
            if (CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemAdded(item, index));
            // This equals index above, the position of the added item.
            return innerList.Count - 1;
        }

        public bool Contains(object item) {
            // A value that is not a T throws InvalidCastException instead of returning false.
            return innerList.Contains((T)item);
        }

        public int IndexOf(object item) {
            return innerList.IndexOf((T)item);
        }

        public void Insert(int index, object item) {
            innerList.Insert(index, (T)item);
            if (CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemAdded(item, index));
        }

        public void Remove(object item) {
            int index = innerList.IndexOf((T)item);
            bool itemRemoved = innerList.Remove((T)item);

            if (itemRemoved && CollectionChanged != null)
                CollectionChanged(this, NotifyCollectionChangedEventArgs.ItemRemoved(item, index));
        }

        public void CopyTo(System.Array array, int index) {
            // Only a T[] target passes the cast. Any other array type throws.
            innerList.CopyTo((T[])array, index);
        }
    }
}
