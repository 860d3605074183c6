/*
 * Connects a model's values to a controller and remembers how to undo each connection. Every Bind
 * method applies its hook at once and adds a matching undo closure to one list, which ClearBinding
 * runs and then empties. Event binds subscribe a handler, while the other binds install delegates
 * on virtual values.
 */
using System;
using System.Collections.Generic;
using BicDB.Container;
using BicDB.Variable;

namespace BicUtil.MVCSystem
{
    public interface IControllerObject<TModel>
    {
        TModel Model { get; }
        void BindModel(TModel _model);
    }

    /// <summary>
    /// Joins a model's values to its controller; ClearBinding undoes every join made here.
    /// </summary>
    public class ModelBinder<TController>
    {
        #region privateField
        /// <summary>
        /// Holds one closure per bind call. Binding the same handler twice subscribes it twice and
        /// stores two closures, each removing one subscription.
        /// </summary>
        private readonly List<Action> unbinders = new List<Action>();
        #endregion privateField

        #region serviceAccessor
        public TController Controller { get; set; }
        #endregion serviceAccessor

        #region publicMethod
        /// <summary>_action runs on every change of _variable, and at once when _callNow.</summary>
        public void BindModelToController(IVariable _variable, Action<IVariable, string> _action, bool _callNow = true)
        {
            _variable.OnChangedValueActions += _action;
            unbinders.Add(() => _variable.OnChangedValueActions -= _action);
            if (_callNow)
            {
                // The immediate call passes an empty message, so the controller starts from the
                // current value.
                _action(_variable, string.Empty);
            }
        }

        public void BindModelToController(VectorVariable _variable, Action<VectorVariable, string> _action, bool _callNow = true)
        {
            _variable.OnChangedValueActions += _action;
            unbinders.Add(() => _variable.OnChangedValueActions -= _action);
            if (_callNow)
            {
                _action(_variable, string.Empty);
            }
        }

        /// <summary>The virtual value reads through _getter and writes through _setter.</summary>
        public void BindTwoway<T>(VirtualVariable<T> _variable, Func<T> _getter, Action<T> _setter)
        {
            _variable.Getter = _getter;
            _variable.Setter = _setter;
            unbinders.Add(() =>
            {
                // Undo sets both delegates to null, whatever they hold by then, so the variable
                // then reads as default and drops writes.
                _variable.Getter = null;
                _variable.Setter = null;
            });
        }

        public void BindTwoway<T>(VirtualObjectContainer<T> _container, Func<T> _getter, Action<T> _setter)
        {
            _container.Getter = _getter;
            _container.Setter = _setter;
            unbinders.Add(() =>
            {
                _container.Getter = null;
                _container.Setter = null;
            });
        }

        public void BindControllerToModel<T>(VirtualVariable<T> _variable, Func<T> _getter)
        {
            _variable.Getter = _getter;
            // Only the Getter is set and later cleared; any Setter is left as it is.
            unbinders.Add(() => _variable.Getter = null);
        }

        public void ClearBinding()
        {
            foreach (var unbind in unbinders)
            {
                unbind();
            }
            // Emptied after running, so a second call does nothing.
            unbinders.Clear();
        }
        #endregion publicMethod
    }
}
