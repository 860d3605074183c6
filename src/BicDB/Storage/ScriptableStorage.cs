using System;
using System.Collections.Generic;
using BicDB.Container;
using UnityEngine;

namespace BicDB.Storage
{
    public class ScriptableStorageParameter
    {
        public ScriptableStorageParameter(string _path)
        {
            Path = _path;
        }

        /// <summary>The resource path of the ScriptableDataBase, e.g. "Hands/_Table".</summary>
        public string Path { get; }
    }

    /// <summary>
    /// Reads tables from ScriptableDataBase assets under Resources; read-only, so Save fails.
    /// </summary>
    public class ScriptableStorage : ITableStorage
    {
        public static ScriptableStorage Instance { get; } = new ScriptableStorage();

        /// <summary>
        /// Needs a ScriptableStorageParameter. Replaces the rows with the asset's records, calling
        /// ApplyInspectorValue on each; a missing asset leaves the table empty and fails.
        /// </summary>
        public void Load<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new()
        {
            string path = (_parameter as ScriptableStorageParameter)?.Path;
            ScriptableDataBase<T> data = path == null ? null : Resources.Load<ScriptableDataBase<T>>(path);
            _table.Clear();
            if (data == null)
            {
                _callback?.Invoke(new Result(false));
                return;
            }
            foreach (T record in data.Records)
            {
                (record as ScriptableRecordContainer)?.ApplyInspectorValue();
                _table.Add(record);
            }
            _callback?.Invoke(new Result(true));
        }

        public void Pull<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new()
        {
            Load(_table, _callback, _parameter);
        }

        public void Save<T>(ITableContainer<T> _table, Action<Result> _callback = null, object _parameter = null) where T : IRecordContainer, new()
        {
            _callback?.Invoke(new Result(false));
        }
    }

    /// <summary>
    /// An asset holding the serialized records of one table.
    /// </summary>
    public class ScriptableDataBase<T> : ScriptableObject
    {
        public List<T> Records = new List<T>();
    }

    /// <summary>
    /// A record whose serialized (inspector) fields are copied into its columns by
    /// ApplyInspectorValue when ScriptableStorage loads it.
    /// </summary>
    [Serializable]
    public abstract class ScriptableRecordContainer : RecordContainer
    {
        public abstract void ApplyInspectorValue();
    }
}
