using System;
using System.Collections.Generic;
using UnityEngine;
using BicUtil.SingletonBase;

namespace BicUtil.UIFlow
{
    public enum OpenMode { Change, Overlap }

    public enum CloseMode { Disable, Destroy }

    public enum OnCloseUIResult { DoNotWait, WaitForFinishCallback }

    public interface IUIFlowObject
    {
        void OnOpenedUI(IUIFlowObject _fromUI, object _paramter);
        /// <summary>
        /// Answering WaitForFinishCallback makes the flow wait for _finishCallback before it
        /// disables (or destroys) this UI and goes on.
        /// </summary>
        OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, Action _finishCallback, object _parameter);
        void Destroy();
        void Disable();
        void Enable();
    }

    /// <summary>
    /// A stack of screens. Change closes the top before the new one opens; Overlap opens the new
    /// one over the top, which stays shown.
    /// </summary>
    public class UIFlow : MonoBehaviourHardBase<UIFlow>
    {
        #region innerClass
        private class Entry
        {
            public IUIFlowObject UI;
            public bool IsClosed;
        }
        #endregion innerClass

        #region privateField
        private readonly List<Entry> stack = new List<Entry>();
        private Action backKeyAction;

        private Entry top
        {
            get
            {
                return stack.Count > 0 ? stack[stack.Count - 1] : null;
            }
        }
        #endregion privateField

        #region MonoBehaviourMethods
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && backKeyAction != null)
            {
                backKeyAction();
            }
        }
        #endregion MonoBehaviourMethods

        #region publicMethod
        public void SetBackKeyAction(Action _action)
        {
            backKeyAction = _action;
        }

        /// <summary>Entering the screen that is already on top does nothing.</summary>
        public void Enter(IUIFlowObject _ui, OpenMode _openMode = OpenMode.Change, object _parameter = null)
        {
            var previous = top;
            if (previous != null && previous.UI == _ui)
            {
                return;
            }
            stack.Add(new Entry { UI = _ui });
            if (previous != null && _openMode == OpenMode.Change)
            {
                previous.IsClosed = true;
                close(previous.UI, _ui, CloseMode.Disable, _parameter, () => open(_ui, previous.UI, _parameter));
            }
            else
            {
                open(_ui, previous?.UI, _parameter);
            }
        }

        /// <summary>
        /// Closes the top; then the one below (enabled again if a Change had closed it) is told it
        /// was opened from the closed one.
        /// </summary>
        public void Back(CloseMode _closeMode = CloseMode.Disable, object _parameter = null)
        {
            var closed = top;
            if (closed == null)
            {
                return;
            }
            stack.RemoveAt(stack.Count - 1);
            var below = top;
            close(closed.UI, below?.UI, _closeMode, _parameter, () =>
            {
                if (below == null)
                {
                    return;
                }
                if (below.IsClosed)
                {
                    below.IsClosed = false;
                    below.UI.Enable();
                }
                below.UI.OnOpenedUI(closed.UI, _parameter);
            });
        }

        /// <summary>
        /// Swaps the top for _ui: with Change _ui opens once the old top has closed, with Overlap at
        /// once. With an empty stack _ui just opens.
        /// </summary>
        public void Replace(IUIFlowObject _ui, OpenMode _openMode, CloseMode _closeMode, object _parameter = null)
        {
            var previous = top;
            if (previous == null)
            {
                Enter(_ui, _openMode, _parameter);
                return;
            }
            stack[stack.Count - 1] = new Entry { UI = _ui };
            if (_openMode == OpenMode.Change)
            {
                close(previous.UI, _ui, _closeMode, _parameter, () => open(_ui, previous.UI, _parameter));
            }
            else
            {
                close(previous.UI, _ui, _closeMode, _parameter, null);
                open(_ui, previous.UI, _parameter);
            }
        }
        #endregion publicMethod

        #region privateFunction
        private void open(IUIFlowObject _ui, IUIFlowObject _fromUI, object _parameter)
        {
            _ui.Enable();
            _ui.OnOpenedUI(_fromUI, _parameter);
        }

        /// <summary>
        /// A callback that comes after DoNotWait, or a second time, is ignored.
        /// </summary>
        private void close(IUIFlowObject _ui, IUIFlowObject _toUI, CloseMode _closeMode, object _parameter, Action _onClosed)
        {
            bool isCalled = false;
            bool isWaiting = false;
            Action finish = () =>
            {
                if (_closeMode == CloseMode.Destroy)
                {
                    _ui.Destroy();
                }
                else
                {
                    _ui.Disable();
                }
                _onClosed?.Invoke();
            };
            var result = _ui.OnClosedUI(_toUI, () =>
            {
                isCalled = true;
                if (!isWaiting)
                {
                    return;
                }
                isWaiting = false;
                finish();
            }, _parameter);
            if (result == OnCloseUIResult.DoNotWait || isCalled)
            {
                finish();
            }
            else
            {
                isWaiting = true;
            }
        }
        #endregion privateFunction
    }

    public static class UIFlowAnimations
    {
        /// <summary>Puts _obj at local x = _offset and slides it to 0.</summary>
        public static void OpenSwipeHorizontal(GameObject _obj, float _offset, float _time)
        {
            var position = _obj.transform.localPosition;
            _obj.transform.localPosition = new Vector3(_offset, position.y, position.z);
            LeanTween.moveLocalX(_obj, 0, _time);
        }

        /// <summary>Slides _obj to local x = _offset, then calls back.</summary>
        public static OnCloseUIResult CloseSwipeHorizontal(GameObject _obj, Action _callback, float _offset, float _time)
        {
            LeanTween.moveLocalX(_obj, _offset, _time).setOnComplete(() => _callback?.Invoke());
            return OnCloseUIResult.WaitForFinishCallback;
        }
    }
}
