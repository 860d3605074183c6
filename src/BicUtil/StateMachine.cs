using System;
using System.Collections.Generic;

namespace BicUtil.StateMachine
{
    /// <summary>
    /// Loading a state runs its handlers by ascending order (ties in the order registered). While
    /// in a state, WaitAndLoad(trigger, next) makes Finish(trigger) load next. A Finish nothing
    /// waits for is kept, and a later WaitAndLoad of that trigger loads at once.
    /// </summary>
    public class StateMachine<T>
    {
        #region innerClass
        private class Handler
        {
            public Action Action;
            public int Order;
            public bool IsRemoved;
        }

        private class Wait
        {
            public T Next;
            public string FlowName;
        }
        #endregion innerClass

        #region privateField
        private readonly Dictionary<T, List<Handler>> handlers = new Dictionary<T, List<Handler>>();
        private readonly Dictionary<string, Wait> waits = new Dictionary<string, Wait>();
        private readonly HashSet<string> finishedTriggers = new HashSet<string>();
        #endregion privateField

        #region serviceAccessor
        public T Current { get; private set; }
        public T Last { get; private set; }
        /// <summary>The flow of the WaitAndLoad that loaded Current; null when loaded directly.</summary>
        public string FlowName { get; private set; }
        #endregion serviceAccessor

        #region publicMethod
        public void Load(T _state)
        {
            load(_state, null);
        }

        public void SetOnChangedStateTo(T _state, Action _handler, int _order = 0)
        {
            if (!handlers.TryGetValue(_state, out var list))
            {
                handlers[_state] = list = new List<Handler>();
            }
            int index = list.FindIndex(_item => _item.Order > _order);
            list.Insert(index < 0 ? list.Count : index, new Handler { Action = _handler, Order = _order });
        }

        public void RemoveOnChangedStateTo(T _state, Action _handler)
        {
            if (!handlers.TryGetValue(_state, out var list))
            {
                return;
            }
            var found = list.Find(_item => _item.Action == _handler);
            if (found == null)
            {
                return;
            }
            found.IsRemoved = true;
            list.Remove(found);
        }

        public void WaitAndLoad(string _trigger, T _next, string _flowName = null)
        {
            if (finishedTriggers.Remove(_trigger))
            {
                load(_next, _flowName);
            }
            else
            {
                waits[_trigger] = new Wait { Next = _next, FlowName = _flowName };
            }
        }

        public void Finish(string _trigger)
        {
            if (waits.TryGetValue(_trigger, out var wait))
            {
                load(wait.Next, wait.FlowName);
            }
            else
            {
                finishedTriggers.Add(_trigger);
            }
        }

        public void RemoveAllFinishedTrigger()
        {
            finishedTriggers.Clear();
        }
        #endregion publicMethod

        #region privateFunction
        /// <summary>
        /// Handlers run from a snapshot: one removed meanwhile is skipped, and if one loads another
        /// state the rest of this state's handlers still run.
        /// </summary>
        private void load(T _state, string _flowName)
        {
            waits.Clear();
            Last = Current;
            Current = _state;
            FlowName = _flowName;
            if (!handlers.TryGetValue(_state, out var list))
            {
                return;
            }
            foreach (var handler in list.ToArray())
            {
                if (!handler.IsRemoved)
                {
                    handler.Action();
                }
            }
        }
        #endregion privateFunction
    }
}
