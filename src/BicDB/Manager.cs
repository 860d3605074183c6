using System.Collections.Generic;
using BicDB.Container;

namespace BicDB
{
    public static class Manager
    {
        static readonly Dictionary<string, object> tables = new Dictionary<string, object>();

        /// <summary>
        /// The same name always gives the same table; asking for it with another row type throws.
        /// </summary>
        public static ITableContainer<T> GetOrCreateTable<T>(string _name) where T : IRecordContainer, new()
        {
            if (!tables.TryGetValue(_name, out object table))
            {
                table = new TableContainer<T>(_name);
                tables[_name] = table;
            }
            return (ITableContainer<T>)table;
        }
    }
}
