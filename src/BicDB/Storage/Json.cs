/*
 * Turns tables and their nested values into JSON text, and reads that text back into objects that
 * already exist. Both sides use double dispatch: each value's own BuildFormattedString or
 * BuildVariable calls back into the overload for its kind, and the shared helpers recurse through
 * nested containers. The formatter appends to a string passed by ref. The parser walks the text
 * with a shared position counter that every helper advances past what it consumes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using BicDB.Container;
using BicDB.Variable;

namespace BicDB.Storage
{
    /// <summary>
    /// Writes JSON: tables and lists as arrays, records and dictionaries as objects with their
    /// keys in order, ints, floats and bools as literals, strings and enum names as strings.
    /// </summary>
    public class JsonFormatter : IStringFormatter
    {
        public static readonly JsonFormatter Instance = new JsonFormatter();

        public string ToFormattedString<T>(ITableContainer<T> _table) where T : IRecordContainer, new()
        {
            string json = string.Empty;
            BuildFormattedString(_table, ref json);
            return json;
        }

        /// <summary>
        /// _option is not used by this formatter.
        /// </summary>
        public void BuildFormattedString<T>(ITableContainer<T> _table, ref string _json, IMutableDictionaryContainer _option = null)
            where T : IRecordContainer, new()
        {
            // Only the rows are written, in order, as an array of records. The table's name, key
            // and dictionaries are not part of the text.
            appendArray(_table, ref _json);
        }

        public void BuildFormattedString<T>(IDataStoreContainer<T> _table, ref string _json, IMutableDictionaryContainer _option = null)
            where T : IRecordContainer, new()
        {
            // The value is enumerated as key/value pairs, so it is written as one object rather
            // than as an array.
            appendObject(_table, ref _json);
        }

        public void BuildFormattedString(IMutableListContainer _list, ref string _json)
        {
            appendArray(_list, ref _json);
        }

        public void BuildFormattedString<T>(IListContainer<T> _list, ref string _json) where T : IDataBase, new()
        {
            appendArray(_list, ref _json);
        }

        public void BuildFormattedString(IMutableDictionaryContainer _dictionary, ref string _json)
        {
            appendObject(_dictionary, ref _json);
        }

        public void BuildFormattedString<T>(IDictionaryContainer<T> _dictionary, ref string _json) where T : IDataBase, new()
        {
            appendObject(_dictionary, ref _json);
        }

        public void BuildFormattedString(IRecordContainer _model, ref string _json)
        {
            appendObject(_model, ref _json);
        }

        public void BuildFormattedString(IVariable _variable, ref string _json)
        {
            switch (_variable.Type)
            {
                case DataType.Int:
                    // The invariant culture keeps '.' as the decimal point, so 1.5f is written as
                    // 1.5 whatever the current locale is.
                    _json += _variable.AsInt.ToString(CultureInfo.InvariantCulture);
                    break;
                case DataType.Float:
                    _json += _variable.AsFloat.ToString(CultureInfo.InvariantCulture);
                    break;
                case DataType.Bool:
                    _json += _variable.AsBool ? "true" : "false";
                    break;
                default:
                    // Every other type is written as a quoted string. A null AsString becomes the
                    // bare null literal.
                    _json += quote(_variable.AsString);
                    break;
            }
        }

        public void BuildFormattedString(IDataBase _variable, ref string _json)
        {
            // A null entry is written as the null literal, so its key still appears in the object.
            if (_variable == null)
            {
                _json += "null";
            }
            else
            {
                // Hands control to the value, which calls back into the overload that matches its
                // own kind.
                _variable.BuildFormattedString(ref _json, this);
            }
        }

        void appendArray<T>(IEnumerable<T> _items, ref string _json) where T : IDataBase
        {
            // The separator is empty before the first element and a comma after it, so three items
            // give [a,b,c] and none give [].
            string separator = string.Empty;
            _json += "[";
            foreach (T item in _items)
            {
                _json += separator;
                separator = ",";
                BuildFormattedString(item, ref _json);
            }
            _json += "]";
        }

        void appendObject<T>(IEnumerable<KeyValuePair<string, T>> _pairs, ref string _json) where T : IDataBase
        {
            string separator = string.Empty;
            _json += "{";
            foreach (KeyValuePair<string, T> pair in _pairs)
            {
                // Each key is escaped like any other string and followed by a colon and the value.
                // Entries appear in the order the container enumerates them.
                _json += separator + quote(pair.Key) + ":";
                separator = ",";
                BuildFormattedString(pair.Value, ref _json);
            }
            _json += "}";
        }

        static string quote(string _text)
        {
            if (_text == null)
            {
                // A null string becomes the bare null literal, not a quoted word.
                return "null";
            }
            var result = new StringBuilder("\"");
            foreach (char c in _text)
            {
                // A quote or a backslash gets a backslash in front of it. Any character below
                // space becomes a u-escape with four lowercase hex digits, so a newline (code 10)
                // is written as 000a after the u. All other characters are copied as they are.
                if (c == '"' || c == '\\')
                {
                    result.Append('\\').Append(c);
                }
                else if (c < ' ')
                {
                    result.Append("\\u").Append(((int)c).ToString("x4"));
                }
                else
                {
                    result.Append(c);
                }
            }
            return result.Append('"').ToString();
        }
    }

    /// <summary>
    /// Reads what JsonFormatter writes. Malformed text throws FormatException.
    /// </summary>
    public class JsonParser : IStringParser
    {
        public static readonly JsonParser Instance = new JsonParser();

        /// <summary>
        /// Hands the text of a string or literal to AsString, which converts it; null is skipped.
        /// </summary>
        public void BuildVariable(IVariable _variable, ref string _json, ref int _counter)
        {
            // A quoted value is unescaped and stored. Anything else is read up to the next
            // delimiter, so 42 or true reach AsString as the strings "42" and "true" for it to
            // convert.
            if (peek(_json, ref _counter) == '"')
            {
                _variable.AsString = readString(_json, ref _counter);
                return;
            }
            string literal = readLiteral(_json, ref _counter);
            // A null literal leaves the variable's current value in place.
            if (literal != "null")
            {
                _variable.AsString = literal;
            }
        }

        public void BuildVariable(IRecordContainer _record, ref string _json, ref int _counter)
        {
            expect(_json, ref _counter, '{');
            // Loops until next consumes the closing brace. If the text ends first, readKey throws.
            while (next(_json, ref _counter, '}'))
            {
                string key = readKey(_json, ref _counter);
                // Only columns the record already has are filled; none are created. A key with no
                // matching non-null column is stepped over, and a column missing from the text
                // keeps its value.
                if (_record.TryGetValue(key, out IDataBase column) && column != null)
                {
                    column.BuildVariable(ref _json, ref _counter, this);
                }
                else
                {
                    SkipValue(ref _json, ref _counter);
                }
            }
        }

        public void BuildVariable<T>(IListContainer<T> _list, ref string _json, ref int _counter) where T : IDataBase, new()
        {
            readArray(_list, ref _json, ref _counter);
        }

        public void BuildVariable<T>(ITableContainer<T> _table, ref string _json, ref int _counter) where T : IRecordContainer, new()
        {
            readArray(_table, ref _json, ref _counter);
        }

        /// <summary>
        /// Consumes one value of any shape without storing it, recursing into nested arrays and
        /// objects. Inside an object, each key is read before its value.
        /// </summary>
        public void SkipValue(ref string _json, ref int _counter)
        {
            char first = peek(_json, ref _counter);
            if (first == '"')
            {
                readString(_json, ref _counter);
            }
            else if (first == '[' || first == '{')
            {
                char close = first == '[' ? ']' : '}';
                _counter++;
                while (next(_json, ref _counter, close))
                {
                    if (close == '}')
                    {
                        readKey(_json, ref _counter);
                    }
                    SkipValue(ref _json, ref _counter);
                }
            }
            else
            {
                readLiteral(_json, ref _counter);
            }
        }

        /// <summary>
        /// Clears first, so the text replaces the collection instead of adding to it. Each element
        /// is built with new T(), filled by its own BuildVariable, and only then added. Add
        /// handlers (for a table, the Parent link and OnAddedRowActions) therefore see a filled
        /// item.
        /// </summary>
        void readArray<T>(ICollection<T> _items, ref string _json, ref int _counter) where T : IDataBase, new()
        {
            _items.Clear();
            expect(_json, ref _counter, '[');
            while (next(_json, ref _counter, ']'))
            {
                T item = new T();
                item.BuildVariable(ref _json, ref _counter, this);
                _items.Add(item);
            }
        }

        /// <summary>
        /// Skips white space and gives the next character without taking it ('\0' at the end).
        /// </summary>
        static char peek(string _json, ref int _counter)
        {
            while (_counter < _json.Length && char.IsWhiteSpace(_json[_counter]))
            {
                _counter++;
            }
            return _counter < _json.Length ? _json[_counter] : '\0';
        }

        static void expect(string _json, ref int _counter, char _expected)
        {
            if (peek(_json, ref _counter) != _expected)
            {
                // The message gives the position after white space. For example, text starting
                // with { read as a table gives "'[' expected at 0".
                throw new FormatException("'" + _expected + "' expected at " + _counter);
            }
            _counter++;
        }

        /// <summary>
        /// Steps over a comma between elements; false, after taking _close, at the end.
        /// </summary>
        static bool next(string _json, ref int _counter, char _close)
        {
            // Commas are optional and one trailing comma is accepted: [1 2] reads two elements and
            // [1,] reads one. At the end of the text peek gives '\0', which is not _close, so the
            // caller goes on to read a value and throws instead of looping.
            if (peek(_json, ref _counter) == ',')
            {
                _counter++;
            }
            if (peek(_json, ref _counter) != _close)
            {
                return true;
            }
            _counter++;
            return false;
        }

        static string readKey(string _json, ref int _counter)
        {
            string key = readString(_json, ref _counter);
            expect(_json, ref _counter, ':');
            return key;
        }

        static string readString(string _json, ref int _counter)
        {
            expect(_json, ref _counter, '"');
            var text = new StringBuilder();
            while (true)
            {
                if (_counter >= _json.Length)
                {
                    throw new FormatException("unterminated string");
                }
                char c = _json[_counter++];
                if (c == '"')
                {
                    return text.ToString();
                }
                // A plain character is kept as it is. A backslash that is the last character is
                // kept too, and the next pass then finds the text exhausted and throws.
                if (c != '\\' || _counter >= _json.Length)
                {
                    text.Append(c);
                    continue;
                }
                c = _json[_counter++];
                switch (c)
                {
                    case 'n':
                        text.Append('\n');
                        break;
                    case 'r':
                        text.Append('\r');
                        break;
                    case 't':
                        text.Append('\t');
                        break;
                    case 'b':
                        text.Append('\b');
                        break;
                    case 'f':
                        text.Append('\f');
                        break;
                    case 'u':
                        if (_counter + 4 > _json.Length)
                        {
                            throw new FormatException("bad \\u escape");
                        }
                        // Exactly four hex digits are read as one UTF-16 unit, which undoes
                        // quote's escapes for control characters. A surrogate pair arrives as two
                        // escapes and is rebuilt by appending both. Non-hex digits make int.Parse
                        // throw FormatException.
                        text.Append((char)int.Parse(_json.AsSpan(_counter, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        _counter += 4;
                        break;
                    default:
                        // Any other escaped character stands for itself, so an escaped quote,
                        // backslash or slash gives that character.
                        text.Append(c);
                        break;
                }
            }
        }

        static string readLiteral(string _json, ref int _counter)
        {
            int start = _counter;
            // Stops at white space, a quote or any structural character, so in 12.5} the literal
            // is 12.5.
            while (_counter < _json.Length && ",:[]{}\"".IndexOf(_json[_counter]) < 0 && !char.IsWhiteSpace(_json[_counter]))
            {
                _counter++;
            }
            // An empty literal is a format error. This happens at a comma, a closing bracket or
            // the end of the text.
            if (_counter == start)
            {
                throw new FormatException("value expected at " + start);
            }
            return _json.Substring(start, _counter - start);
        }
    }
}
