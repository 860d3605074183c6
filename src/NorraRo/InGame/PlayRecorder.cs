/*
 * Keeps one list of timed records and plays it backwards. StartRecord stamps the start and samples
 * the current stage's ball; FixedUpdate samples it every fixed step until FinishRecord adds a last
 * one, and AddEvent appends an object at any time, all stamped in seconds since the start. Rewind
 * walks the list from its end in Update, restoring ball samples and calling RewindRecord on
 * objects, then calls back. Only Claer empties the list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NorraRo.Data;
using NorraRo.InGame.Ball;

namespace NorraRo.InGame
{
    /// <summary>
    /// 記録と巻き戻し: samples the ball while a shot runs and keeps every recorded change, then
    /// plays them backwards.
    /// </summary>
    public class PlayRecorder : MonoBehaviour
    {
        #region privateField
        private List<RecordInfo> records = new List<RecordInfo>();
        private bool isRecording;
        private float startTime;

        private bool isRewinding;
        private int rewindIndex;
        private float rewindTime;
        private float rewindSpeed;
        private Action rewindCallback;
        #endregion privateField

        #region MonoBehaviourMethods
        private void FixedUpdate()
        {
            if (isRecording)
            {
                recordBall();
            }
        }

        private void Update()
        {
            if (!isRewinding)
            {
                return;
            }
            // Record time runs backwards 1 / speed times as fast, so each gap takes gap × speed.
            rewindTime -= Time.deltaTime / rewindSpeed;
            // Example at speed 2: with records at 0.5 and 0.3 the cursor starts at 0.5, so the
            // first frame undoes the 0.5 record and the 0.3 one follows about 0.4 s later; the
            // walk halts at the first record still ahead of the cursor, so it relies on append
            // order.
            while (rewindIndex >= 0 && records[rewindIndex].Time >= rewindTime)
            {
                rewindRecord(records[rewindIndex]);
                rewindIndex--;
            }
            if (rewindIndex < 0)
            {
                // Cleared before the callback, so a callback that calls Rewind again keeps the new
                // rewind running.
                isRewinding = false;
                rewindCallback();
            }
        }
        #endregion MonoBehaviourMethods

        #region publicMethod
        public void StartRecord()
        {
            startTime = Time.time;
            isRecording = true;
            // Gives the list a sample at time zero, which a rewind restores after all later
            // records.
            recordBall();
        }

        public void FinishRecord()
        {
            recordBall();
            isRecording = false;
        }

        public void Claer()
        {
            records.Clear();
            isRecording = false;
        }

        /// <summary>
        /// Kept whether or not a shot is being recorded: covers report when their tween ends.
        /// </summary>
        public void AddEvent(IRecordObject _recordObject)
        {
            records.Add(new RecordInfo(_recordObject, null, Time.time - startTime));
        }

        public void Rewind(float _speed, Action _callback)
        {
            // Stops sampling so nothing is appended while the list is walked.
            isRecording = false;
            rewindSpeed = _speed;
            rewindCallback = _callback;
            rewindIndex = records.Count - 1;
            // With an empty list the index is -1, so the first Update runs the callback with
            // nothing undone.
            rewindTime = rewindIndex >= 0 ? records[rewindIndex].Time : 0;
            isRewinding = true;
        }
        #endregion publicMethod

        #region privateFunction
        private void recordBall()
        {
            BallModel ball = GameService.GetCurrentStage().Ball;
            var sample = new BallModel(ball.Binder.Controller);
            sample.InitialPosition.AsVector = ball.Position.AsObject;
            sample.InitialAngularVelocity.AsFloat = ball.AngularVelocity.AsFloat;
            records.Add(new RecordInfo(null, sample, Time.time - startTime));
        }

        private void rewindRecord(RecordInfo _record)
        {
            if (_record.BallInfo != null)
            {
                BallModel ball = GameService.GetCurrentStage().Ball;
                ball.Position.AsObject = _record.BallInfo.InitialPosition.AsVector;
                ball.AngularVelocity.AsFloat = _record.BallInfo.InitialAngularVelocity.AsFloat;
            }
            foreach (IRecordObject recordObject in _record.RecordObjectList)
            {
                recordObject.RewindRecord(rewindSpeed);
            }
        }
        #endregion privateFunction
    }
}
