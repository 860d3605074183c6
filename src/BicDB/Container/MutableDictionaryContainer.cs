using System.Collections.Generic;
using BicDB.Storage;
using BicDB.Variable;

namespace BicDB.Container
{
    /// <summary>
    /// A string-keyed map whose values may be of any IDataBase kind.
    /// </summary>
    public interface IMutableDictionaryContainer : IDataBase, IDictionary<string, IDataBase>
    {
    }

    /// <summary>
    /// A list whose elements may be of any IDataBase kind.
    /// </summary>
    public interface IMutableListContainer : IDataBase, IList<IDataBase>
    {
    }

    /// <summary>
    /// Keeps its entries in the order added. It is written out as an object, but not read back:
    /// parsing skips its value and leaves the entries as they are.
    /// </summary>
    public class MutableDictionaryContainer : OrderedDictionary<string, IDataBase>, IMutableDictionaryContainer
    {
        public DataType Type
        {
            get
            {
                return DataType.Dictionary;
            }
        }

        public IVariable AsVariable
        {
            get
            {
                return null;
            }
        }

        public T As<T>() where T : class, IDataBase
        {
            return this as T;
        }

        public void BuildVariable(ref string _json, ref int _counter, IStringParser _parser)
        {
            _parser.SkipValue(ref _json, ref _counter);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            _formatter.BuildFormattedString((IMutableDictionaryContainer)this, ref _json);
        }
    }
}
