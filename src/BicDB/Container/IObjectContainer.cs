/*
 * Wraps one object of type T as a stored value, with change notification carrying a message.
 */
using System;

namespace BicDB.Container
{
    public interface IObjectContainer<T> : IDataBase, IBindRmover
    {
        event Action<IObjectContainer<T>, string> OnChangedValueActions;

        T AsObject { get; set; }

        void NotifyChanged(string _message = "");
    }
}
