/*
 * Declares a string-keyed dictionary of stored values with settable callbacks for added and
 * removed entries, taking key and value.
 */
using System;
using System.Collections.Generic;
using BicDB.Variable;

namespace BicDB.Container
{
    public interface IDictionaryContainer<T> : IDataBase, IDictionary<string, T>
        where T : IDataBase
    {
        Action<string, T> OnAddedRowActions { get; set; }
        Action<string, T> OnRemovedRowActions { get; set; }
    }
}
