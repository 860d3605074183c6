using System;
using BicDB.Container;

namespace BicDB.Storage
{
    /// <summary>
    /// The backend a table is saved to and loaded from. Load and Pull replace the table's rows.
    /// </summary>
    public interface ITableStorage
    {
        void Save<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new();
        void Load<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new();
        void Pull<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new();
    }

    /// <summary>
    /// Lets a table be given its storage before Save, Load or Pull are called.
    /// </summary>
    public interface ITableStorageSuppoter : IStorageSuppoter
    {
        void SetStorage(ITableStorage _storage);
    }

    public class Result
    {
        public Result(bool _isSuccess)
        {
            IsSuccess = _isSuccess;
        }

        public bool IsSuccess { get; }
    }
}
