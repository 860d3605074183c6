/*
 * Keeps the wall data in two in-memory BicDB tables. FirstWallTable copies each wall box's
 * starting position, size and side. CoverTable holds the live level and bumped state of each wall,
 * where a level above 1 marks a wall turned to gold. SaveWallPositionLevel stores the lowest level
 * on each side in a private dictionary that GetWallPositionLevel reads, so that value only changes
 * when it is saved again. Every lookup walks CoverTable in order.
 */
using BicDB.Container;
using BicDB.Variable;
using NorraRo.InGame;
using NorraRo.InGame.Ball;
using NorraRo.InGame.Wall;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NorraRo.Models
{
    /// <summary>
    /// ウォールサービス
    /// </summary>
    public static class WallService
    {
        #region publicStatic
        /// <summary>壁の初期情報テーブル。リトライ時に使用される</summary>
        public static ITableContainer<WallBoxModel> FirstWallTable = new TableContainer<WallBoxModel>("firstwall");
        /// <summary>ゲーム中の壁テーブル</summary>
        public static ITableContainer<WallCoverModel> CoverTable = new TableContainer<WallCoverModel>("wallCover");
        #endregion publicSatic


        #region privateField
        /// <summary>それぞれの壁の最低レベル</summary>
        static Dictionary<WallPositionType, int> wallPositionLevel = new Dictionary<WallPositionType, int>();
        #endregion privateField

        #region public
        /// <summary>指定したWallBoxを追加する</summary>
        /// <param name="_wallBox">壁の初期位置を情報所持している方</param>
        public static void AddFirstWall(WallBoxController _wallBox)
        {
            WallBoxModel newWall = new WallBoxModel();
            newWall.Position.AsVector = _wallBox.Model.Position.AsVector;
            newWall.Size.AsVector = _wallBox.Model.Size.AsVector;
            newWall.PositionType.AsEnum = _wallBox.Model.PositionType.AsEnum;
            FirstWallTable.Add(newWall);

        }

        /// <summary>攻撃ブロックのモデルを作成するメソッド</summary>
        /// <param name="_wallBox">壁の初期位置を情報所持している方</param>
        public static WallCoverModel CreateWallModel(WallBoxModel _wallBox)
        {
            // A new cover starts at level 1 with the box's side, position and size; IsBumped keeps
            // its default.
            return new WallCoverModel
            {
                PositionType = { AsEnum = _wallBox.PositionType.AsEnum },
                InitialPosition = { AsVector = _wallBox.Position.AsVector },
                Level = { AsInt = 1 },
                Size = { AsVector = _wallBox.Size.AsVector }
            };
        }

        /// <summary>それぞれの壁の最低レベルを保存</summary>
        public static void SaveWallPositionLevel()
        {

            wallPositionLevel[WallPositionType.Bottom] = getRowLevelInPositionType(WallPositionType.Bottom);
            wallPositionLevel[WallPositionType.Top] = getRowLevelInPositionType(WallPositionType.Top);
            wallPositionLevel[WallPositionType.Left] = getRowLevelInPositionType(WallPositionType.Left);
            wallPositionLevel[WallPositionType.Right] = getRowLevelInPositionType(WallPositionType.Right);
        }

        /// <summary>指定の場所のレベルの中で最低のものを返す</summary>
        private static int getRowLevelInPositionType(WallPositionType _positionType)
        {
            // Starting at WallLevelMax means a side with no covers reports the maximum, and higher
            // levels never raise the result: with a maximum of 4 and levels 2 and 5, it returns 2.
            int min = ConfigManager.Instance.WallLevelMax;

            foreach (WallCoverModel wallModel in CoverTable)
            {
                if (wallModel.PositionType.AsEnum == _positionType)
                {
                    min = Mathf.Min(min, wallModel.Level.AsInt);
                }
            }
            return min;
        }

        /// <summary>指定した壁のレベルの中で最低のものを返す</summary>
        /// <param name="_positionType">壁の場所指定</param>
        public static int GetWallPositionLevel(WallPositionType _positionType)
        {
            if (!wallPositionLevel.ContainsKey(_positionType))
            {
                // Before the first SaveWallPositionLevel, every side reads as level 1.
                return 1;
            }
            return wallPositionLevel[_positionType];
        }

        /// <summary>指定の座標から壁の情報を得る</summary>
        /// <param name="_position">指定する座標</param>
        /// <param name="_positionType">壁の場所指定</param>
        public static WallCoverModel GetWallInfoByPosition(Vector2 _position, WallPositionType _positionType)
        {
            foreach (WallCoverModel wallInfo in CoverTable)
            {
                // The rect is centred on InitialPosition, uses the absolute size so negative sizes
                // still work, and adds 0.01 on each side: size (20, -40) at (100, 0) spans x 89.99
                // to 110.01 and y -20.01 to 20.01.
                Rect wallArea = new Rect(wallInfo.InitialPosition.AsVector - new Vector2(Mathf.Abs(wallInfo.Size.AsVector.x) / 2f + 0.01f, Mathf.Abs(wallInfo.Size.AsVector.y) / 2f + 0.01f), new Vector2(Mathf.Abs(wallInfo.Size.AsVector.x) + 0.02f, Mathf.Abs(wallInfo.Size.AsVector.y) + 0.02f));
                // Bumped walls are skipped and the first match in table order wins; null means no
                // wall on that side covers the point.
                if (!wallInfo.IsBumped.AsBool && wallInfo.PositionType.AsEnum == _positionType && wallArea.Contains(_position))
                {
                    return wallInfo;
                }
            }
            return null;
        }

        /// <summary>壁のレベルをリセットする</summary>
        public static void ResetAllLevel()
        {
            foreach (WallCoverModel wall in CoverTable)
            {
                wall.Level.AsInt = 1;
            }
        }


        /// <summary>レベル1の壁の個数を場所ごとに取得する</summary>
        public static Dictionary<WallPositionType, int> GetNormalBlockCount()
        {
            Dictionary<WallPositionType, int> wallCount = new Dictionary<WallPositionType, int>();

            foreach (WallCoverModel wall in CoverTable)
            {
                // Every side found in the table gets an entry even with a count of 0; sides with
                // no covers have no key.
                if (!wallCount.ContainsKey(wall.PositionType.AsEnum))
                {
                    wallCount[wall.PositionType.AsEnum] = 0;
                }
                // Counts levels of 1 or below, while GetNormalBlockPosition takes only level 1.
                if (wall.Level.AsInt <= 1)
                {
                    wallCount[wall.PositionType.AsEnum]++;
                }
            }
            return wallCount;
        }

        /// <summary>レベル1の壁の位置情報を取得する</summary>
        /// <param name="_targetPositionList">どこの壁の位置情報を欲しいのか指定する</param>
        public static List<Vector2> GetNormalBlockPosition(ListContainer<EnumVariable<WallPositionType>> _targetPositionList)
        {
            var positionList = new List<Vector2>();
            foreach (WallCoverModel wall in CoverTable)
            {
                foreach(EnumVariable<WallPositionType> targetPosition in _targetPositionList)
                {
                    // A side listed twice in the target list adds each matching position twice.
                    if (wall.PositionType.AsEnum == targetPosition.AsEnum && wall.Level.AsInt == 1)
                    {
                        positionList.Add(wall.InitialPosition.AsVector);
                    }
                }
            }
            return positionList;
        }

        /// <summary>壁が一つでもゴールドに進化していたらTrueを返す</summary>
        public static bool HasWallBeGold()
        {
            foreach (WallCoverModel wall in CoverTable)
            {
                // Uses the same rule as ThrowAllGold, so true means that call will produce gold.
                if (wall.Level.AsInt > 1 && !wall.IsBumped.AsBool)
                {
                    return true;
                }
            }

            return false;
        }
        #endregion public
    }
}
