using System;

namespace NorraRo.InGame
{
    /// <summary>
    /// An object whose changes during a shot are recorded, so that a rewind can undo them.
    /// </summary>
    public interface IRecordObject
    {
        event Action<IRecordObject> RecordEvent;

        void PlayRecord(float _timeScale);

        void RewindRecord(float _timeScale);
    }
}
