/*
 * Defines a record: an ordered map from column names to stored values that reports changes to its
 * listeners and points to a parent, which supplies a name, a primary key and header and property
 * dictionaries. RecordContainer writes and reads itself by handing itself to a formatter or
 * parser, and copies another record through a JSON round trip.
 */
using System;
using System.Collections.Generic;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    public interface IRecordContainer : IDictionary<string, IDataBase>, IDataBase, IBindRmover
    {
        /// <summary>
        /// Settable from outside; nothing in RecordContainer assigns it.
        /// </summary>
        IRecordContainerParent Parent { get; set; }

        Action<IRecordContainer, string> OnChangedValueActions { get; set; }

        void NotifyChanged(string _message = "");
        void AddManagedColumn(string _key, IDataBase _value);
        void CopyBy(IRecordContainer _model);
    }

    public interface IRecordContainerParent
    {
        string Name { get; set; }
        string PrimaryKey { get; set; }

        IVariable GetRecordKey(IRecordContainer _record);

        MutableDictionaryContainer Header { get; }
        MutableDictionaryContainer Property { get; }
    }

    /// <summary>
    /// Columns keep the order they were added in; that is also the order they are saved in.
    /// </summary>
    public class RecordContainer : OrderedDictionary<string, IDataBase>, IRecordContainer
    {
        public IRecordContainerParent Parent { get; set; }
        public Action<IRecordContainer, string> OnChangedValueActions { get; set; }

        public void NotifyChanged(string _message = "")
        {
            // With no listener set, nothing happens; listeners get this record and the message
            // exactly as passed.
            OnChangedValueActions?.Invoke(this, _message);
        }

        public void AddManagedColumn(string _key, IDataBase _value)
        {
            // Only adds the column; no change listener is attached here.
            Add(_key, _value);
        }

        /// <summary>
        /// Columns are matched by name; those missing on either side are left alone.
        /// </summary>
        public void CopyBy(IRecordContainer _model)
        {
            // The model is written to text with JsonFormatter, then read into this record from
            // position 0 with JsonParser, with counter tracking the read position. The values
            // arrive as parsed text, so this record holds no reference to the model's column
            // objects, and both records must fit the same JSON layout.
            string json = string.Empty;
            int counter = 0;
            _model.BuildFormattedString(ref json, JsonFormatter.Instance);
            BuildVariable(ref json, ref counter, JsonParser.Instance);
        }

        /// <summary>
        /// Removes the record's own listeners; the columns keep theirs.
        /// </summary>
        public void ClearNotifyAndBinding()
        {
            OnChangedValueActions = null;
        }

        public DataType Type
        {
            get
            {
                return DataType.Record;
            }
        }

        public IVariable AsVariable
        {
            get
            {
                // A record is not a single variable, so callers get null here and should check
                // Type first.
                return null;
            }
        }

        public T As<T>() where T : class, IDataBase
        {
            // A plain as-cast: it returns null when the record is not a T.
            return this as T;
        }

        public void BuildVariable(ref string _json, ref int _counter, IStringParser _parser)
        {
            _parser.BuildVariable(this, ref _json, ref _counter);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            // The cast makes the formatter's IRecordContainer overload the one chosen at compile
            // time.
            _formatter.BuildFormattedString((IRecordContainer)this, ref _json);
        }
    }
}
