/*
 * Wraps a private List<T> and raises an event after each change. Add and Remove pass the item as
 * object, and Clear passes nothing. Readers get either a live enumerator or a copied snapshot from
 * GetObjects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mvvm
{
    /// <summary>
    /// A list that tells its bindings when items are added, removed or cleared.
    /// </summary>
    public class ObservableCollection<T> : IObservableCollection, IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public event Action<object> OnObjectAdd;
        public event Action<object> OnObjectRemove;
        public event Action OnClear;

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(T item)
        {
            _items.Add(item);
            if (OnObjectAdd != null)
            {
                OnObjectAdd(item);
            }
        }

        public bool Remove(T item)
        {
            // Only the first equal item is removed, and no event fires when nothing matched.
            if (!_items.Remove(item))
            {
                return false;
            }
            if (OnObjectRemove != null)
            {
                OnObjectRemove(item);
            }
            return true;
        }

        public void Clear()
        {
            // OnClear fires even when the list is already empty, and no OnObjectRemove is raised
            // for the cleared items.
            _items.Clear();
            if (OnClear != null)
            {
                OnClear();
            }
        }

        public IEnumerable<object> GetObjects()
        {
            // ToList copies the items, so callers can keep iterating while the collection changes;
            // the live enumerator from GetEnumerator throws if the list is modified during
            // enumeration.
            return _items.Cast<object>().ToList();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
