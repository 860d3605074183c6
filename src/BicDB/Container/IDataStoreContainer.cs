/*
 * Declares a string-keyed collection of records that is their parent and supports storage, with
 * settable callbacks for added and removed rows, taking key and record.
 */
using System;
using System.Collections.Generic;
using BicDB.Container;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    public interface IDataStoreContainer<T> : IDataBase, IDictionary<string, T>, IRecordContainerParent, IDataStoreStorageSuppoter
        where T : IRecordContainer
    {
        Action<string, T> OnAddedRowActions { get; set; }
        Action<string, T> OnRemovedRowActions { get; set; }
    }
}
