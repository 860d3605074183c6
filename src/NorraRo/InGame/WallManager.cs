/*
 * Builds and rebuilds the breakable wall boxes from pooled objects and splits a box around the
 * point where it is hit. Initialize sets up the pool, registers the first walls and the wall
 * covers with WallService, and then calls Merge. Merge returns every box under boxArea to the pool
 * and recreates one box for each entry in WallService.FirstWallTable. When a box raises OnBumped
 * during MoveBall, split replaces it with up to three boxes, the middle one a disabled gap over
 * the hit cover. PlayRestoreAnimation re-enables bumped covers and raises their levels.
 */
using UnityEngine;
using System;

using BicDB.Container;

using NorraRo;
using NorraRo.Models;
using NorraRo.Data;
using NorraRo.InGame.Wall;

using BicUtil.SingletonBase;
using BicUtil.ClassInitializer;
using BicUtil.ObjectPuller;

namespace NorraRo.InGame
{
    public class WallManager : ClassInitializerObject
    {
        /// <summary>
        /// Starts with an empty handler, so split can raise the event without a null check.
        /// </summary>
        public event Action<WallCoverModel> OnSplitWall = split => { };
        [SerializeField] private WallBoxController[] firstWallBoxes;
        [SerializeField] private WallBoxController wallBoxPrefab;
        [SerializeField] private Transform boxArea;
        [SerializeField] private Transform coverArea;
        [SerializeField] private Transform pullingArea;
        [SerializeField] private ObjectPuller wallBoxPuller;
        [SerializeField] private PlayRecorder playRecorder;

        /// <summary>
        /// Order matters here: the pool must be initialized before Merge takes boxes from it, and
        /// the first walls must be registered before Merge reads FirstWallTable.
        /// </summary>
        public override void Initialize()
        {
            initPulling();
            for (int i = 0; i < firstWallBoxes.Length; i++) WallService.AddFirstWall(firstWallBoxes[i]);
            for (int i = 0; i < coverArea.childCount; i++)
            {
                var cover = coverArea.GetChild(i).GetComponent<WallCoverController>();
                cover.RecordEvent += playRecorder.AddEvent;
                WallService.CoverTable.Add(cover.Model);
            }
            Merge();
        }

        public void initPulling()
        {
            // The pool uses createWallBox to make a new instance when it has none to hand out, and
            // pullingWallBox when an object is given back.
            wallBoxPuller.Init(createWallBox, pullingWallBox);
        }

        private IPullingObject createWallBox()
        {
            return Instantiate(wallBoxPrefab);
        }
        
        private void pullingWallBox(IPullingObject _pullingWallBox)
        {
            var box = _pullingWallBox as WallBoxController;
            // Moving a returned box under pullingArea also takes it out of boxArea's children,
            // which removeAllWallBox relies on.
            box.Parent = pullingArea;
        }

        public void Merge()
        {
            removeAllWallBox();
            foreach (var firstInfo in WallService.FirstWallTable)
            {
                createWallBox(firstInfo);
            }
        }

        /// <summary>
        /// The position levels are saved before any cover animation starts, and levelUp later reads
        /// them through GetWallPositionLevel. The callback fires 0.1 s after the restore animation
        /// time, by which point the animations started in the loop should be done.
        /// </summary>
        public void PlayRestoreAnimation(Action _callback)
        {
            WallService.SaveWallPositionLevel();
            foreach(var item in WallService.CoverTable)
            {
                if (item.IsBumped.AsBool) restoreWall(item);
            }
            LeanTween.delayedCall(ConfigManager.Instance.WallRestoreAnimationTime + 0.1f, () => _callback?.Invoke());
        }
        private void restoreWall(WallCoverModel _wallInfo)
        {
            _wallInfo.Binder.Controller.SetEnabledWithAnimation(ConfigManager.Instance.WallRestoreAnimationTime,
                () => levelUp(_wallInfo));
        }

        /// <summary>
        /// Only the position type is set here; split sets the size and position right after.
        /// </summary>
        private WallBoxModel createWallBox(WallPositionType _positionType)
        {
            var box = wallBoxPuller.GetObject<WallBoxController>();
            box.Parent = boxArea;
            box.Model.PositionType.AsEnum = _positionType;
            box.OnBumped += split;
            box.RecordEvent += playRecorder.AddEvent;
            return box.Model;
        }
        private void createWallBox(WallBoxModel _firstInfo)
        {
            var box = wallBoxPuller.GetObject<WallBoxController>();
            box.Parent = boxArea;
            box.Model.Position.AsVector = _firstInfo.Position.AsVector;
            box.Model.Size.AsVector = _firstInfo.Size.AsVector;
            box.Model.PositionType.AsEnum = _firstInfo.PositionType.AsEnum;
            box.OnBumped += split;
            box.RecordEvent += playRecorder.AddEvent;
        }

        private void removeAllWallBox()
        {
            int count = boxArea.childCount;
            // The loop runs backwards because each returned box is reparented out of boxArea,
            // which shrinks childCount and shifts the later indices.
            for (int i = count - 1; i >= 0; i--)
            {
                wallBoxPuller.PullingObject(boxArea.GetChild(i).GetComponent<WallBoxController>());
            }
        }

        /// <summary>
        /// The new level is min(WallLevelMax, max(L, min(L+1, P+1))), where L is the current level
        /// and P is the saved position level. For L=2 and P=4 this gives min(3,5)=3 and then
        /// max(2,3)=3. For L=3 and P=1 it gives min(4,2)=2 and then max(3,2)=3, so the level stays
        /// put. A level never rises by more than one, and it drops only when it is above the cap.
        /// </summary>
        private void levelUp(WallCoverModel _wallInfo)
        {
            _wallInfo.Level.AsInt = Mathf.Min(ConfigManager.Instance.WallLevelMax,
                Mathf.Max(_wallInfo.Level.AsInt, Mathf.Min(_wallInfo.Level.AsInt + 1, WallService.GetWallPositionLevel(_wallInfo.PositionType.AsEnum) + 1)));
        }

        private void split(WallBoxController _wallBox, Vector2 _contactPosition)
        {
            // Bumps outside the MoveBall state are ignored, and the box stays whole.
            if (GameService.State.Current != GameState.MoveBall) return;
            var wallInfo = _wallBox.Model;
            var targetWallCover = WallService.GetWallInfoByPosition(_contactPosition, wallInfo.PositionType.AsEnum);
            var splitType = wallInfo.PositionType.AsEnum;
            // Index 1 is the gap of width splitSize centred on the cover's initial position.
            // Indices 0 and 2 fill the rest of the original box on either side of it.
            var splitTable = new WallBoxModel[] { createWallBox(splitType), createWallBox(splitType), createWallBox(splitType) };
            var coverPosition = targetWallCover.InitialPosition.AsVector;
            var position = wallInfo.Position.AsVector;
            var size = wallInfo.Size.AsVector;
            var splitSize = ConfigManager.Instance.WallSplitSize;

            if (wallInfo.PositionType.AsEnum == WallPositionType.Left || wallInfo.PositionType.AsEnum == WallPositionType.Right)
            {
                splitTable[1].Size.AsVector = new Vector2(size.x, splitSize);
                splitTable[1].Position.AsVector = new Vector2(position.x, coverPosition.y);

                // In the vertical case, index 0 lies above the gap and index 2 below it. For a box
                // at y=0 with height 10, a cover at y=2 and splitSize 2, the gap spans 1..3. Index
                // 0 gets height 5-(2-0+1)=2 centred at 4, spanning 3..5. Index 2 gets height
                // 10-2-2=6 centred at -2, spanning -5..1.
                splitTable[0].Size.AsVector = new Vector2(size.x, size.y / 2 - (splitTable[1].Position.AsVector.y - _wallBox.Model.Position.AsVector.y + splitTable[1].Size.AsVector.y / 2));
                splitTable[0].Position.AsVector = new Vector2(position.x, splitTable[1].Position.AsVector.y + splitTable[1].Size.AsVector.y / 2 + splitTable[0].Size.AsVector.y / 2);

                splitTable[2].Size.AsVector = new Vector2(size.x, size.y - splitTable[1].Size.AsVector.y - splitTable[0].Size.AsVector.y);
                splitTable[2].Position.AsVector = new Vector2(position.x, splitTable[1].Position.AsVector.y - splitTable[1].Size.AsVector.y / 2 - splitTable[2].Size.AsVector.y / 2);

                // When the cover sits so close to an end that a side piece has no room, its height
                // is zero or negative. Adding that height trims the gap, and the half-height shift
                // keeps the gap inside the original box. The empty piece goes back to the pool.
                if (splitTable[0].Size.AsVector.y <= 0)
                {
                    splitTable[1].Size.AsVector += new Vector2(0, splitTable[0].Size.AsVector.y);
                    splitTable[1].Position.AsVector += new Vector2(0, splitTable[0].Size.AsVector.y / 2);
                    wallBoxPuller.PullingObject(splitTable[0].Binder.Controller);
                }
                if (splitTable[2].Size.AsVector.y <= 0)
                {
                    splitTable[1].Size.AsVector += new Vector2(0, splitTable[2].Size.AsVector.y);
                    splitTable[1].Position.AsVector -= new Vector2(0, splitTable[2].Size.AsVector.y / 2);
                    wallBoxPuller.PullingObject(splitTable[2].Binder.Controller);
                }
                // A gap trimmed to nothing is pooled as well.
                if (splitTable[1].Size.AsVector.y <= 0)
                {
                    wallBoxPuller.PullingObject(splitTable[1].Binder.Controller);
                }
            }
            else
            {
                splitTable[1].Size.AsVector = new Vector2(splitSize, size.y);
                splitTable[1].Position.AsVector = new Vector2(coverPosition.x, position.y);

                // In the horizontal case, index 0 lies left of the gap and index 2 right of it.
                // For a box at x=0 with width 10, a cover at x=2 and splitSize 2, index 0 gets
                // width 5-(0-2)-1=6 centred at -2, spanning -5..1. Index 2 gets width 10-6-2=2
                // centred at 4, spanning 3..5.
                splitTable[0].Size.AsVector = new Vector2(size.x / 2 - (position.x - coverPosition.x) - splitTable[1].Size.AsVector.x / 2, size.y);
                splitTable[0].Position.AsVector = new Vector2(coverPosition.x - splitTable[1].Size.AsVector.x / 2 - splitTable[0].Size.AsVector.x / 2, position.y);

                splitTable[2].Size.AsVector = new Vector2(size.x - splitTable[0].Size.AsVector.x - splitTable[1].Size.AsVector.x, size.y);
                splitTable[2].Position.AsVector = new Vector2(splitTable[1].Position.AsVector.x + splitTable[1].Size.AsVector.x / 2 + splitTable[2].Size.AsVector.x / 2, position.y);

                if (splitTable[0].Size.AsVector.x <= 0)
                {
                    splitTable[1].Size.AsVector += new Vector2(splitTable[0].Size.AsVector.x, 0);
                    // The signs here are the reverse of the vertical case because index 0 is on
                    // the low side of the axis, so trimming moves the gap toward positive x.
                    splitTable[1].Position.AsVector -= new Vector2(splitTable[0].Size.AsVector.x / 2, 0);
                    wallBoxPuller.PullingObject(splitTable[0].Binder.Controller);
                }
                if (splitTable[2].Size.AsVector.x <= 0)
                {
                    splitTable[1].Size.AsVector += new Vector2(splitTable[2].Size.AsVector.x, 0);
                    splitTable[1].Position.AsVector += new Vector2(splitTable[2].Size.AsVector.x / 2, 0);
                    wallBoxPuller.PullingObject(splitTable[2].Binder.Controller);
                }
                if (splitTable[1].Size.AsVector.x <= 0)
                {
                    wallBoxPuller.PullingObject(splitTable[1].Binder.Controller);
                }
            }

            // The gap box is turned off and the cover is animated out. Then the bumped box itself
            // goes back to the pool, since the new pieces have replaced it.
            splitTable[1].IsEnabled.AsBool = false;
            OnSplitWall(targetWallCover);
            targetWallCover.Binder.Controller.SetDisableWithAnimation(1);
            wallBoxPuller.PullingObject(_wallBox);
        }
    }
}
