using System;
using System.Collections.Generic;
using BicDB.Variable;

namespace BicDB.Container
{
    /// <summary>
    /// A named-column record. Parent links it to the table or store that holds it, and that parent
    /// supplies the record's key.
    /// </summary>
    public interface IRecordContainer : IDictionary<string, IDataBase>, IDataBase, IBindRmover
    {
        IRecordContainerParent Parent { get; set; }

        Action<IRecordContainer, string> OnChangedValueActions { get; set; }

        void NotifyChanged(string _message = "");
        void AddManagedColumn(string _key, IDataBase _value);
        /// <summary>
        /// Copies the values of another record into this one.
        /// </summary>
        void CopyBy(IRecordContainer _model);
    }

    /// <summary>
    /// Implemented by tables and data stores. PrimaryKey names the column that GetRecordKey reads,
    /// and Header and Property hold metadata shared by all records.
    /// </summary>
    public interface IRecordContainerParent
    {
        string Name { get; set; }
        string PrimaryKey { get; set; }

        IVariable GetRecordKey(IRecordContainer _record);

        MutableDictionaryContainer Header { get; }
        MutableDictionaryContainer Property { get; }
    }
}
