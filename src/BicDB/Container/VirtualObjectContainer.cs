/*
 * Wraps a getter and a setter as a data value. Reading AsObject calls Getter; writing calls Setter
 * and then notifies subscribers. No part of the value reaches storage: formatting writes the null
 * literal, and parsing only steps past the stored text.
 */
using System;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    /// <summary>
    /// A value of any type read through Getter and written through Setter. It is computed, not
    /// stored: it is saved as null and skipped when loaded.
    /// </summary>
    public class VirtualObjectContainer<T> : IObjectContainer<T>
    {
        public event Action<IObjectContainer<T>, string> OnChangedValueActions;

        public VirtualObjectContainer()
        {
        }

        public VirtualObjectContainer(Func<T> _getter)
        {
            Getter = _getter;
        }

        public Func<T> Getter { get; set; }
        public Action<T> Setter { get; set; }

        public T AsObject
        {
            get
            {
                // Without a Getter, this yields default(T).
                return Getter != null ? Getter() : default;
            }
            set
            {
                Setter?.Invoke(value);
                // Subscribers are notified even when no Setter is set and nothing was stored.
                NotifyChanged();
            }
        }

        public void NotifyChanged(string _message = "")
        {
            OnChangedValueActions?.Invoke(this, _message);
        }

        public void ClearNotifyAndBinding()
        {
            // Removes every subscriber at once.
            OnChangedValueActions = null;
        }

        public DataType Type
        {
            get
            {
                return DataType.Object;
            }
        }

        public IVariable AsVariable
        {
            get
            {
                return null;
            }
        }

        public TResult As<TResult>() where TResult : class, IDataBase
        {
            return this as TResult;
        }

        public void BuildVariable(ref string _json, ref int _counter, IStringParser _parser)
        {
            // The value's text must still be consumed, so that the parser's position moves on to
            // the next key or element.
            _parser.SkipValue(ref _json, ref _counter);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            _json += "null";
        }
    }
}
