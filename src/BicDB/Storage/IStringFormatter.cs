/*
 * Declares how each kind of container becomes text. A table can be returned as one whole string.
 * Every other overload writes into a string passed by ref, which lets a caller thread one string
 * through nested calls. The table and data-store overloads take an optional options dictionary.
 * The IDataBase overload accepts any stored value, while the list and dictionary overloads
 * separate mutable containers from typed ones.
 */
using BicDB.Container;
using BicDB.Variable;

namespace BicDB.Storage
{
    public interface IStringFormatter
    {
        string ToFormattedString<T>(ITableContainer<T> _table) where T : IRecordContainer, new();

        void BuildFormattedString<T>(ITableContainer<T> _table, ref string _json, IMutableDictionaryContainer _option = null)
            where T : IRecordContainer, new();

        void BuildFormattedString<T>(IDataStoreContainer<T> _table, ref string _json, IMutableDictionaryContainer _option = null)
            where T : IRecordContainer, new();

        void BuildFormattedString(IMutableListContainer _list, ref string _json);
        void BuildFormattedString<T>(IListContainer<T> _list, ref string _json) where T : IDataBase, new();

        void BuildFormattedString(IMutableDictionaryContainer _dictionary, ref string _json);
        void BuildFormattedString<T>(IDictionaryContainer<T> _dictionary, ref string _json) where T : IDataBase, new();

        void BuildFormattedString(IRecordContainer _model, ref string _json);

        void BuildFormattedString(IVariable _variable, ref string _json);

        void BuildFormattedString(IDataBase _variable, ref string _json);
    }
}
