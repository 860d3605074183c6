/*
 * A list of IDataBase values that raises its own events as it changes, and is written and read as
 * a JSON array. Add and Insert both reach InsertItem, indexer writes reach SetItem and Clear
 * reaches ClearItems, so each handler runs after the underlying list has already changed.
 */
using System;
using System.Collections.ObjectModel;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    public class ListContainer<T> : Collection<T>, IListContainer<T> where T : IDataBase, new()
    {
        public event Action<T> OnAddedValueActions;
        public event Action OnClearedValueActions;
        public OnChangedElementDelegator<int, T> OnChangedElementActions { get; set; }

        protected override void InsertItem(int _index, T _item)
        {
            base.InsertItem(_index, _item);
            OnAddedValueActions?.Invoke(_item);
        }

        protected override void SetItem(int _index, T _item)
        {
            base.SetItem(_index, _item);
            // Handlers get the index written and the new item. Removing an element raises no event
            // here, because RemoveItem is not overridden.
            OnChangedElementActions?.Invoke(_index, _item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnClearedValueActions?.Invoke();
        }

        public DataType Type
        {
            get
            {
                return DataType.List;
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
            // The parser's list overload clears the list and then adds each element, so loading
            // raises OnClearedValueActions once and OnAddedValueActions once per element.
            _parser.BuildVariable(this, ref _json, ref _counter);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            // The cast selects the formatter's list overload, which writes the elements as an
            // array.
            _formatter.BuildFormattedString((IListContainer<T>)this, ref _json);
        }
    }
}
