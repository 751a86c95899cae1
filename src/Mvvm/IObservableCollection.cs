/*
 * Contract for a collection that raises events on add, remove and clear, and enumerates its items
 * as objects.
 */
using System;
using System.Collections.Generic;

namespace Mvvm
{
    public interface IObservableCollection
    {
        event Action<object> OnObjectAdd;
        event Action<object> OnObjectRemove;
        event Action OnClear;

        IEnumerable<object> GetObjects();
    }
}
