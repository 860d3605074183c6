/*
 * Declares save, load and pull on a container itself, each with an optional Result callback and
 * parameter.
 */
using System;

namespace BicDB.Storage
{
    public interface IStorageSuppoter
    {
        void Save(Action<Result> _callback = null, object _parameter = null);
        void Load(Action<Result> _callback = null, object _parameter = null);
        void Pull(Action<Result> _callback = null, object _parameter = null);
    }
}
