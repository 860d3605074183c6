using System;
using System.Globalization;
using BicDB.Container;

namespace BicDB.Variable
{
    /// <summary>
    /// A single value readable and writable as any of the four basic types. Every assignment raises
    /// OnChangedValueActions, even when the value stays the same.
    /// </summary>
    public interface IVariable : IDataBase, IBindRmover
    {
        int AsInt { get; set; }
        float AsFloat { get; set; }
        string AsString { get; set; }
        bool AsBool { get; set; }

        event Action<IVariable, string> OnChangedValueActions;

        void NotifyChanged(string _message = "");
    }

    public delegate void OnChangedElementDelegator<TKey, TValue>(TKey _key, TValue _value);

    /// <summary>
    /// Reads text into existing containers; _counter is the position in _json and moves past what
    /// was read. Lists and tables are cleared first and filled with new elements.
    /// </summary>
    public interface IStringParser
    {
        void BuildVariable(IVariable _variable, ref string _json, ref int _counter);
        /// <summary>
        /// Fills the record's columns by name; values of unknown names are skipped.
        /// </summary>
        void BuildVariable(IRecordContainer _record, ref string _json, ref int _counter);
        void BuildVariable<T>(IListContainer<T> _list, ref string _json, ref int _counter) where T : IDataBase, new();
        void BuildVariable<T>(ITableContainer<T> _table, ref string _json, ref int _counter) where T : IRecordContainer, new();
        void SkipValue(ref string _json, ref int _counter);
    }

    /// <summary>
    /// The conversions between int, float, string, bool and enums that all variables share.
    /// Strings use the invariant culture; unreadable text gives 0 or false.
    /// </summary>
    static class ValueConverter
    {
        public static int ToInt(object _value)
        {
            switch (_value)
            {
                case int i:
                    return i;
                case float f:
                    return (int)f;
                case bool b:
                    return b ? 1 : 0;
                case Enum e:
                    return Convert.ToInt32(e);
                case string s:
                    return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsed) ? parsed : (int)ToFloat(s);
                default:
                    return 0;
            }
        }

        public static float ToFloat(object _value)
        {
            switch (_value)
            {
                case float f:
                    return f;
                case string s:
                    return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float parsed) ? parsed : (bool.TryParse(s, out bool b) && b ? 1 : 0);
                default:
                    return ToInt(_value);
            }
        }

        public static bool ToBool(object _value)
        {
            switch (_value)
            {
                case bool b:
                    return b;
                case string s:
                    return bool.TryParse(s, out bool parsed) ? parsed : ToFloat(s) != 0;
                default:
                    return ToFloat(_value) != 0;
            }
        }

        public static string ToText(object _value)
        {
            return Convert.ToString(_value, CultureInfo.InvariantCulture);
        }

        public static T To<T>(object _value)
        {
            Type type = typeof(T);
            if (type == typeof(int))
            {
                return (T)(object)ToInt(_value);
            }
            if (type == typeof(float))
            {
                return (T)(object)ToFloat(_value);
            }
            if (type == typeof(bool))
            {
                return (T)(object)ToBool(_value);
            }
            if (type == typeof(string))
            {
                return (T)(object)ToText(_value);
            }
            if (type.IsEnum)
            {
                return (T)(_value is string s ? Enum.Parse(type, s, true) : Enum.ToObject(type, ToInt(_value)));
            }
            return (T)_value;
        }

        public static DataType TypeOf(Type _type)
        {
            if (_type == typeof(int))
            {
                return DataType.Int;
            }
            if (_type == typeof(float))
            {
                return DataType.Float;
            }
            if (_type == typeof(string))
            {
                return DataType.String;
            }
            if (_type == typeof(bool))
            {
                return DataType.Bool;
            }
            return _type.IsEnum ? DataType.Enum : DataType.Object;
        }
    }
}
