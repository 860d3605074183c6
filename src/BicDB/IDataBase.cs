/*
 * Declares what every stored value offers: a DataType tag, a checked cast, an IVariable view, and
 * conversion to and from text through a parser and a formatter.
 */
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB
{
    public enum DataType
    {
        Int,
        Float,
        String,
        Bool,
        Enum,
        List,
        Dictionary,
        Record,
        Table,
        DataStore,
        Object,
        None
    }

    public interface IDataBase
    {
        void BuildVariable(ref string _json, ref int _counter, IStringParser _parser);
        void BuildFormattedString(ref string _json, IStringFormatter _formatter);
        T As<T>() where T : class, IDataBase;

        DataType Type { get; }
        IVariable AsVariable { get; }
    }
}
