/*
 * Declares a list of stored values with events for add and clear, and a settable delegate for
 * element changes keyed by index.
 */
using System;
using System.Collections.Generic;
using BicDB.Variable;

namespace BicDB.Container
{
    public interface IListContainer<T> : IDataBase, IList<T> where T : IDataBase
    {
        event Action<T> OnAddedValueActions;
        event System.Action OnClearedValueActions;
        OnChangedElementDelegator<int, T> OnChangedElementActions { get; set; }
    }

}
