/*
 * Holds a table's rows and keeps each row's Parent pointing at the table while the row is a
 * member. Inserts, replacements, removals and clears all pass through the overridden Collection<T>
 * hooks. These set or reset Parent and then raise OnAddedRowActions or OnRemovedRowActions.
 * Persistence goes to whichever ITableStorage was set last.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    /// <summary>
    /// An ordered list of records. Adding a record makes the table its Parent; Save, Load and Pull
    /// go to the storage given by SetStorage.
    /// </summary>
    public class TableContainer<T> : Collection<T>, ITableContainer<T> where T : IRecordContainer, new()
    {
        /// <summary>
        /// Null until SetStorage is called. While it is null, Save, Load and Pull throw
        /// InvalidOperationException.
        /// </summary>
        ITableStorage storage;

        public TableContainer(string _name)
        {
            Name = _name;
        }

        public string Name { get; set; }
        public string PrimaryKey { get; set; }
        public MutableDictionaryContainer Header { get; } = new MutableDictionaryContainer();
        public MutableDictionaryContainer Property { get; } = new MutableDictionaryContainer();
        public Action<T> OnAddedRowActions { get; set; }
        public Action<T> OnRemovedRowActions { get; set; }

        public IVariable GetRecordKey(IRecordContainer _record)
        {
            // Returns null when PrimaryKey is unset, when the record has no such column, or when
            // the column is null. A container column also yields null, since the containers'
            // AsVariable returns null.
            return PrimaryKey != null && _record.TryGetValue(PrimaryKey, out IDataBase key) ? key?.AsVariable : null;
        }

        protected override void InsertItem(int _index, T _item)
        {
            base.InsertItem(_index, _item);
            // Parent is set before the handlers run, so they already see the row attached.
            _item.Parent = this;
            OnAddedRowActions?.Invoke(_item);
        }

        protected override void SetItem(int _index, T _item)
        {
            // Replacing is a remove followed by an insert. The old row is detached and reported
            // before the new one is attached. Setting a row at its own index therefore ends with
            // it attached again.
            RemoveItem(_index);
            InsertItem(_index, _item);
        }

        protected override void RemoveItem(int _index)
        {
            // The row is read before removal, because afterwards the index names another row or
            // none.
            T item = this[_index];
            base.RemoveItem(_index);
            detach(item);
        }

        protected override void ClearItems()
        {
            // The rows are copied first, because base.ClearItems empties the list that the loop
            // must detach.
            T[] items = this.ToArray();
            base.ClearItems();
            foreach (T item in items)
            {
                detach(item);
            }
        }

        void detach(T _item)
        {
            // A row already added to another table keeps that table as its Parent. The removal
            // handler runs either way.
            if (_item.Parent == this)
            {
                _item.Parent = null;
            }
            OnRemovedRowActions?.Invoke(_item);
        }

        public void SetStorage(ITableStorage _storage)
        {
            storage = _storage;
        }

        public void Save(Action<Result> _callback = null, object _parameter = null)
        {
            getStorage().Save(this, _callback, _parameter);
        }

        public void Load(Action<Result> _callback = null, object _parameter = null)
        {
            getStorage().Load(this, _callback, _parameter);
        }

        public void Pull(Action<Result> _callback = null, object _parameter = null)
        {
            getStorage().Pull(this, _callback, _parameter);
        }

        ITableStorage getStorage()
        {
            return storage ?? throw new InvalidOperationException("table '" + Name + "' has no storage; call SetStorage first");
        }

        public DataType Type
        {
            get
            {
                return DataType.Table;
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
            _parser.BuildVariable(this, ref _json, ref _counter);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            _formatter.BuildFormattedString((ITableContainer<T>)this, ref _json);
        }
    }
}
