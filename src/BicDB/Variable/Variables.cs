/*
 * Keeps single values behind the IVariable surface. VariableBase<T> owns the conversion and
 * notification logic, and each subclass only supplies where the raw T lives. Every As setter
 * converts through ValueConverter.To<T> and hands the result to Assign, which stores it and then
 * raises OnChangedValueActions. Getters convert the stored T the other way. Plain, XOR-masked,
 * enum and delegate-backed storage all share this path, while VectorVariable stands apart with its
 * own event and is read and written as a two-float list.
 */
using System;
using System.Security.Cryptography;
using BicDB.Container;
using BicDB.Storage;
using UnityEngine;

namespace BicDB.Variable
{
    /// <summary>
    /// Holds a value of type T through Get and Set and converts it for the four As properties.
    /// </summary>
    public abstract class VariableBase<T> : IVariable
    {
        /// <summary>
        /// Assign raises it with an empty message; any other message comes from an explicit
        /// NotifyChanged call.
        /// </summary>
        public event Action<IVariable, string> OnChangedValueActions;

        protected abstract T Get();
        protected abstract void Set(T _value);

        public int AsInt
        {
            get
            {
                return ValueConverter.ToInt(Get());
            }
            set
            {
                // The int is converted into T before storing: on a StringVariable 42 becomes "42",
                // and on a BoolVariable any non-zero int becomes true.
                Assign(ValueConverter.To<T>(value));
            }
        }

        public float AsFloat
        {
            get
            {
                return ValueConverter.ToFloat(Get());
            }
            set
            {
                // On an int-backed variable the float is truncated toward zero, so 2.9 is stored
                // as 2 and -2.9 as -2.
                Assign(ValueConverter.To<T>(value));
            }
        }

        public string AsString
        {
            get
            {
                return ValueConverter.ToText(Get());
            }
            set
            {
                // On an IntVariable, "12" gives 12. "2.7" fails the int parse and falls back to
                // the float parse, giving 2. "true" gives 1, and other unreadable text gives 0. On
                // an EnumVariable the name is matched case-insensitively, and Enum.Parse throws on
                // an unknown name.
                Assign(ValueConverter.To<T>(value));
            }
        }

        public bool AsBool
        {
            get
            {
                return ValueConverter.ToBool(Get());
            }
            set
            {
                // On numeric variables, true is stored as 1 and false as 0. On a StringVariable it
                // is stored as the text "True" or "False".
                Assign(ValueConverter.To<T>(value));
            }
        }

        /// <summary>
        /// Stores before notifying, so a listener that reads the variable inside the callback
        /// already sees the new value.
        /// </summary>
        protected void Assign(T _value)
        {
            Set(_value);
            NotifyChanged();
        }

        public void NotifyChanged(string _message = "")
        {
            OnChangedValueActions?.Invoke(this, _message);
        }

        /// <summary>
        /// Lets one variable's change notify another: a.OnChangedValueActions += b.NotifyChanged.
        /// </summary>
        public void NotifyChanged(IVariable _variable, string _message)
        {
            NotifyChanged(_message);
        }

        public void ClearNotifyAndBinding()
        {
            // Drops every subscriber at once, including those a ModelBinder added. That binder's
            // later unbinding then removes nothing and raises no error.
            OnChangedValueActions = null;
        }

        public DataType Type
        {
            get
            {
                return ValueConverter.TypeOf(typeof(T));
            }
        }

        public IVariable AsVariable
        {
            get
            {
                return this;
            }
        }

        public TResult As<TResult>() where TResult : class, IDataBase
        {
            // Gives null when this variable is not a TResult.
            return this as TResult;
        }

        public void BuildVariable(ref string _json, ref int _counter, IStringParser _parser)
        {
            _parser.BuildVariable(this, ref _json, ref _counter);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            // The cast makes the call use the formatter's overload that takes an IVariable.
            _formatter.BuildFormattedString((IVariable)this, ref _json);
        }
    }

    /// <summary>
    /// Has only a constructor taking a value, so it cannot be used where new() is required, as in
    /// the parser's list overload.
    /// </summary>
    public class IntVariable : VariableBase<int>
    {
        int data;

        public IntVariable(int _value)
        {
            data = _value;
        }

        protected override int Get()
        {
            return data;
        }

        protected override void Set(int _value)
        {
            data = _value;
        }
    }

    public class FloatVariable : VariableBase<float>
    {
        float data;

        public FloatVariable()
        {
        }

        public FloatVariable(float _value)
        {
            data = _value;
        }

        protected override float Get()
        {
            return data;
        }

        protected override void Set(float _value)
        {
            data = _value;
        }
    }

    public class StringVariable : VariableBase<string>
    {
        /// <summary>
        /// Starts as an empty string rather than null, so a fresh StringVariable reads back as
        /// empty text.
        /// </summary>
        string data = string.Empty;

        public StringVariable()
        {
        }

        public StringVariable(string _value)
        {
            data = _value;
        }

        protected override string Get()
        {
            return data;
        }

        protected override void Set(string _value)
        {
            data = _value;
        }
    }

    public class BoolVariable : VariableBase<bool>
    {
        bool data;

        public BoolVariable(bool _value)
        {
            data = _value;
        }

        protected override bool Get()
        {
            return data;
        }

        protected override void Set(bool _value)
        {
            data = _value;
        }
    }

    /// <summary>
    /// An int kept XOR-masked with a random per-instance key, so the plain value is never in memory.
    /// </summary>
    public class EncryptedIntVariable : VariableBase<int>
    {
        /// <summary>
        /// GetInt32 excludes its upper bound, so each instance's key lies between 1 and
        /// int.MaxValue - 1.
        /// </summary>
        readonly int mask = RandomNumberGenerator.GetInt32(1, int.MaxValue);
        int masked;

        public EncryptedIntVariable(int _value)
        {
            masked = _value ^ mask;
        }

        protected override int Get()
        {
            // XOR undoes itself: with a key of 3, storing 5 keeps 6, and 6 ^ 3 reads back 5.
            return masked ^ mask;
        }

        protected override void Set(int _value)
        {
            masked = _value ^ mask;
        }
    }

    /// <summary>
    /// An enum value; AsString gives and takes the member name, AsInt the number.
    /// </summary>
    public class EnumVariable<T> : VariableBase<T> where T : struct, Enum
    {
        /// <summary>
        /// Enum writes through AsInt use Enum.ToObject, which accepts numbers that name no member:
        /// 99 is kept as is, and AsString then reads "99".
        /// </summary>
        T data;

        public EnumVariable()
        {
        }

        public EnumVariable(T _value)
        {
            data = _value;
        }

        /// <summary>
        /// The setter goes through Assign like the As setters, so it notifies as well. The getter
        /// returns the enum without conversion.
        /// </summary>
        public T AsEnum
        {
            get
            {
                return data;
            }
            set
            {
                Assign(value);
            }
        }

        protected override T Get()
        {
            return data;
        }

        protected override void Set(T _value)
        {
            data = _value;
        }
    }

    /// <summary>
    /// A value computed by Getter and written through Setter; without a Getter it reads as default.
    /// </summary>
    public abstract class VirtualVariable<T> : VariableBase<T>
    {
        /// <summary>
        /// Called on every read, so nothing is cached and each read reflects its source at that
        /// moment.
        /// </summary>
        public Func<T> Getter { get; set; }
        public Action<T> Setter { get; set; }

        protected VirtualVariable()
        {
        }

        protected VirtualVariable(Func<T> _getter)
        {
            Getter = _getter;
        }

        protected override T Get()
        {
            return Getter != null ? Getter() : default;
        }

        protected override void Set(T _value)
        {
            // With no Setter the write is dropped, yet Assign still raises the change event.
            Setter?.Invoke(_value);
        }
    }

    public class VirtualIntVariable : VirtualVariable<int>
    {
        public VirtualIntVariable()
        {
        }
    }

    public class VirtualFloatVariable : VirtualVariable<float>
    {
        public VirtualFloatVariable()
        {
        }

        public VirtualFloatVariable(Func<float> _getter) : base(_getter)
        {
        }
    }

    public class VirtualStringVariable : VirtualVariable<string>
    {
        public VirtualStringVariable()
        {
        }

        public VirtualStringVariable(Func<string> _getter) : base(_getter)
        {
        }
    }

    public class VirtualBoolVariable : VirtualVariable<bool>
    {
        public VirtualBoolVariable()
        {
        }

        public VirtualBoolVariable(Func<bool> _getter) : base(_getter)
        {
        }
    }

    /// <summary>
    /// A Vector2 value. Not an IVariable: its event hands over the VectorVariable itself. It is
    /// stored as a list of two floats, [x, y].
    /// </summary>
    public class VectorVariable : IDataBase, IBindRmover
    {
        Vector2 data;

        /// <summary>
        /// Hands over the VectorVariable rather than an IVariable, which is why ModelBinder has a
        /// separate overload for it.
        /// </summary>
        public event Action<VectorVariable, string> OnChangedValueActions;

        public VectorVariable()
        {
        }

        public VectorVariable(float _x, float _y)
        {
            data = new Vector2(_x, _y);
        }

        public Vector2 AsVector
        {
            get
            {
                return data;
            }
            set
            {
                data = value;
                NotifyChanged();
            }
        }

        public void NotifyChanged(string _message = "")
        {
            OnChangedValueActions?.Invoke(this, _message);
        }

        public void ClearNotifyAndBinding()
        {
            OnChangedValueActions = null;
        }

        public DataType Type
        {
            get
            {
                return DataType.Object;
            }
        }

        public IVariable AsVariable
        {
            get
            {
                // Null, because VectorVariable is not an IVariable; callers of AsVariable have to
                // check for it.
                return null;
            }
        }

        public T As<T>() where T : class, IDataBase
        {
            return this as T;
        }

        public void BuildVariable(ref string _json, ref int _counter, IStringParser _parser)
        {
            // A fresh list, which the parser clears and fills with new elements, so nothing from
            // an earlier read carries over.
            var xy = new ListContainer<FloatVariable>();
            _parser.BuildVariable(xy, ref _json, ref _counter);
            // Any other count, such as three numbers, throws before the vector is written. The old
            // value is kept and no event is raised, though _counter has already moved past the
            // list.
            if (xy.Count != 2)
            {
                throw new FormatException("a vector needs two numbers");
            }
            AsVector = new Vector2(xy[0].AsFloat, xy[1].AsFloat);
        }

        public void BuildFormattedString(ref string _json, IStringFormatter _formatter)
        {
            // Writes x first, then y, the order BuildVariable reads them back in.
            var xy = new ListContainer<FloatVariable> { new FloatVariable(data.x), new FloatVariable(data.y) };
            _formatter.BuildFormattedString(xy, ref _json);
        }
    }
}
