/*
 * Declares an indexed list of records that is their parent and supports storage, with settable
 * callbacks for added and removed rows.
 */
using System;
using System.Collections.Generic;
using BicDB.Container;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    public interface ITableContainer<T> : IDataBase, IList<T>, IRecordContainerParent, ITableStorageSuppoter
        where T : IRecordContainer
    {
        Action<T> OnAddedRowActions { get; set; }
        Action<T> OnRemovedRowActions { get; set; }
    }
}
