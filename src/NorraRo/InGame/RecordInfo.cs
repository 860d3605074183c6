/*
 * Holds one recorded moment: a list of recorded objects, the ball model and a timestamp, with the
 * list open for more entries after construction.
 */
using System.Collections.Generic;
using NorraRo.InGame.Ball;
using UnityEngine;

namespace NorraRo.InGame
{
    /// <summary>
    /// 記録クラス
    /// </summary>
    public class RecordInfo
    {
        /// <summary>記録したい物体リスト</summary>
        public List<IRecordObject> RecordObjectList;

        /// <summary>記録したいボールの情報</summary>
        public BallModel BallInfo;

        /// <summary>記録の時間（戻るときに必要）</summary>
        public float Time;

        /// <summary>コンストラクタ</summary>
        public RecordInfo(IRecordObject _recordObject, BallModel _ballInfo, float _time)
        {
            RecordObjectList = new List<IRecordObject>();
            // A null object leaves the list empty instead of holding null.
            if(_recordObject != null)
            {
                RecordObjectList.Add(_recordObject);
            }
            BallInfo = _ballInfo;
            Time = _time;
        }
    }
}
