/*
 * Recycles objects through a stack. GetObject reuses the most recently returned object, or calls
 * the create delegate given to Init, then readies it for use and casts it. PullingObject readies
 * an object for storage, runs the optional hook and pushes it back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BicUtil.ObjectPuller
{
    public interface IPullingObject
    {
        Transform Parent { get; set; }
        void ReadyPulling();
        void ReadyUsing();
    }

    /// <summary>
    /// A pool: GetObject hands out a pooled object or a new one, PullingObject takes one back.
    /// </summary>
    public class ObjectPuller : MonoBehaviour
    {
        #region privateField
        private readonly Stack<IPullingObject> pool = new Stack<IPullingObject>();
        private Func<IPullingObject> create;
        private Action<IPullingObject> onPulled;
        #endregion privateField

        #region publicMethod
        public void Init(Func<IPullingObject> _create, Action<IPullingObject> _onPulled)
        {
            create = _create;
            onPulled = _onPulled;
        }

        public T GetObject<T>() where T : IPullingObject
        {
            // Init must run first: with an empty pool and no create delegate, this call throws.
            var obj = pool.Count > 0 ? pool.Pop() : create();
            obj.ReadyUsing();
            // Throws if the object handed out is not a T.
            return (T)obj;
        }

        public void PullingObject(IPullingObject _obj)
        {
            _obj.ReadyPulling();
            onPulled?.Invoke(_obj);
            pool.Push(_obj);
        }
        #endregion publicMethod
    }
}
