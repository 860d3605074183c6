using System;
using System.Collections.Generic;
using BicDB.Container;
using BicDB.Variable;
using BicUtil.MVCSystem;
using BicUtil.ObjectPuller;
using BicUtil.SingletonBase;
using BicUtil.StateMachine;
using BicUtil.UIFlow;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StateMachineTests
    {
        enum S { A, B, C }

        [Fact]
        public void FinishLoadsTheWaitedStateWithItsFlow()
        {
            var machine = new StateMachine<S>();
            machine.Load(S.A);
            machine.WaitAndLoad("go", S.B, "flow");
            machine.Finish("go");
            Assert.Equal((S.B, S.A, "flow"), (machine.Current, machine.Last, machine.FlowName));
            machine.Load(S.C);
            Assert.Null(machine.FlowName);
        }

        [Fact]
        public void LeavingAStateDropsItsWaits()
        {
            var machine = new StateMachine<S>();
            machine.WaitAndLoad("go", S.B);
            machine.Load(S.C);
            machine.Finish("go");
            Assert.Equal(S.C, machine.Current);
        }

        [Fact]
        public void AKeptFinishIsTakenOnceByALaterWait()
        {
            var machine = new StateMachine<S>();
            machine.Finish("done");
            machine.WaitAndLoad("done", S.B);
            Assert.Equal(S.B, machine.Current);
            machine.WaitAndLoad("done", S.C);
            Assert.Equal(S.B, machine.Current);

            machine.Finish("other");
            machine.RemoveAllFinishedTrigger();
            machine.WaitAndLoad("other", S.C);
            Assert.Equal(S.B, machine.Current);
        }

        [Fact]
        public void HandlersRunByOrderAndMayRemoveThemselvesOrLoadOnwards()
        {
            var machine = new StateMachine<S>();
            var log = new List<string>();
            Action once = null, gone = () => log.Add("gone");
            once = () => { log.Add("once"); machine.RemoveOnChangedStateTo(S.A, once); machine.RemoveOnChangedStateTo(S.A, gone); };
            machine.SetOnChangedStateTo(S.A, gone, 2);
            machine.SetOnChangedStateTo(S.A, () => log.Add("late"), 1);
            machine.SetOnChangedStateTo(S.A, once);
            machine.SetOnChangedStateTo(S.A, () => { log.Add("load C"); machine.Load(S.C); });
            machine.SetOnChangedStateTo(S.C, () => log.Add("C"));
            machine.Load(S.A);
            machine.Load(S.A);
            Assert.Equal("once,load C,C,late,load C,C,late", string.Join(",", log));
        }
    }

    public class FlowTestUI : MonoBehaviour, IUIFlowObject
    {
        public static List<string> Log = new List<string>();
        public bool Waits;
        public Action PendingClose;
        static string nameOf(IUIFlowObject _ui) => _ui == null ? "none" : ((FlowTestUI)_ui).name;

        public void OnOpenedUI(IUIFlowObject _fromUI, object _paramter) => Log.Add(name + " opened from " + nameOf(_fromUI) + (_paramter == null ? "" : " with " + _paramter));

        public OnCloseUIResult OnClosedUI(IUIFlowObject _fromUI, Action _finishCallback, object parameter)
        {
            Log.Add(name + " closed to " + nameOf(_fromUI));
            PendingClose = _finishCallback;
            return Waits ? OnCloseUIResult.WaitForFinishCallback : OnCloseUIResult.DoNotWait;
        }

        public void Destroy() => Log.Add(name + " destroyed");
        public void Disable() => Log.Add(name + " disabled");
        public void Enable() => Log.Add(name + " enabled");
    }

    public class UIFlowTests
    {
        readonly FlowTestUI a, b, c;

        public UIFlowTests()
        {
            Engine.Reset();
            a = new GameObject("a").AddComponent<FlowTestUI>();
            b = new GameObject("b").AddComponent<FlowTestUI>();
            c = new GameObject("c").AddComponent<FlowTestUI>();
            Engine.LoadScene();
            FlowTestUI.Log.Clear();
        }

        string log() => string.Join("; ", FlowTestUI.Log);

        [Fact]
        public void EnterChangeClosesTheTopOverlapKeepsItAndBackReopensTheOneBelow()
        {
            UIFlow.Instance.Enter(a);
            UIFlow.Instance.Enter(b, OpenMode.Change, "p");
            UIFlow.Instance.Enter(c, OpenMode.Overlap);
            Assert.Equal("a enabled; a opened from none; a closed to b; a disabled; b enabled; b opened from a with p; c enabled; c opened from b", log());
            FlowTestUI.Log.Clear();
            UIFlow.Instance.Back(CloseMode.Destroy, "x");
            UIFlow.Instance.Back();
            Assert.Equal("c closed to b; c destroyed; b opened from c with x; b closed to a; b disabled; a enabled; a opened from b", log());
        }

        [Fact]
        public void ReplaceOpensOnAnEmptyStackAndSwapsAFullOne()
        {
            a.Waits = true;
            MonoBehaviourHardBase<UIFlow>.Instance.Replace(a, OpenMode.Overlap, CloseMode.Disable);
            UIFlow.Instance.Replace(b, OpenMode.Change, CloseMode.Destroy);
            Assert.EndsWith("a closed to b", log());
            a.PendingClose();
            UIFlow.Instance.Back();
            Assert.Equal("a enabled; a opened from none; a closed to b; a destroyed; b enabled; b opened from a; b closed to none; b disabled", log());
        }

        [Fact]
        public void AWaitingCloseDelaysTheNextOpenUntilItsCallback()
        {
            a.Waits = true;
            UIFlow.Instance.Enter(a);
            UIFlow.Instance.Enter(b, OpenMode.Change);
            Assert.Equal("a enabled; a opened from none; a closed to b", log());
            a.PendingClose();
            a.PendingClose();
            Assert.Equal("a enabled; a opened from none; a closed to b; a disabled; b enabled; b opened from a", log());
        }
    }

    public class ModelBinderTests
    {
        [Fact]
        public void BindingsFollowTheModelUntilCleared()
        {
            var binder = new ModelBinder<object>();
            var level = new IntVariable(3);
            var size = new VectorVariable(0, 0);
            var angle = new VirtualFloatVariable();
            var speed = new VirtualIntVariable();
            var position = new VirtualObjectContainer<Vector2>();
            var seen = new List<string>();
            float controllerAngle = 10;
            Vector3 controllerPosition = new Vector3(1, 2, 0);

            binder.BindModelToController(level, (_v, _m) => seen.Add("level " + _v.AsInt));
            binder.BindModelToController(size, (_v, _m) => seen.Add("size " + _v.AsVector), false);
            binder.BindTwoway(angle, () => controllerAngle, _angle => controllerAngle = _angle);
            binder.BindTwoway(position, () => controllerPosition, _position => controllerPosition = _position);
            binder.BindControllerToModel(speed, () => 7);
            level.AsInt = 4;
            size.AsVector = new Vector2(5, 6);
            angle.AsFloat = 20;
            position.AsObject = new Vector2(3, 4);
            Assert.Equal("level 3,level 4,size (5, 6)", string.Join(",", seen));
            Assert.Equal((20f, 20f, new Vector2(3, 4), 7), (controllerAngle, angle.AsFloat, position.AsObject, speed.AsInt));

            binder.ClearBinding();
            level.AsInt = 5;
            size.AsVector = Vector2.zero;
            angle.AsFloat = 30;
            Assert.Equal(3, seen.Count);
            Assert.Equal((20f, 0f, Vector2.zero, 0), (controllerAngle, angle.AsFloat, position.AsObject, speed.AsInt));
        }
    }

    public class PooledThing : IPullingObject
    {
        public int Using, Pulling;
        public Transform Parent { get; set; }
        public void ReadyPulling() => Pulling++;
        public void ReadyUsing() => Using++;
    }

    public class ObjectPullerTests
    {
        [Fact]
        public void AReturnedObjectIsHandedOutAgain()
        {
            Engine.Reset();
            var puller = new GameObject("pool").AddComponent<ObjectPuller>();
            int created = 0, pulled = 0;
            puller.Init(() => { created++; return new PooledThing(); }, _thing => pulled++);
            var first = puller.GetObject<PooledThing>();
            puller.PullingObject(first);
            var again = puller.GetObject<PooledThing>();
            var other = puller.GetObject<PooledThing>();
            Assert.Same(first, again);
            Assert.NotSame(first, other);
            Assert.Equal((2, 1, 2, 1), (created, pulled, first.Using, first.Pulling));
        }
    }
}
