/*
 * Declares a storage back end that saves, loads and pulls keyed data stores, reporting each
 * outcome through a Result callback. Only Pull requires both its callback and its parameter.
 */
using System;
using BicDB.Container;

namespace BicDB.Storage
{
    public interface IDataStoreStorage
    {
        void Save<T>(IDataStoreContainer<T> _table, Action<Result> _callback = null, object _parameter = null)
            where T : IRecordContainer, new();

        void Load<T>(IDataStoreContainer<T> _table, Action<Result> _callback = null, object _parameter = null)
            where T : IRecordContainer, new();

        void Pull<T>(IDataStoreContainer<T> _table, Action<Result> _callback, object _parameter)
            where T : IRecordContainer, new();
    }
}
