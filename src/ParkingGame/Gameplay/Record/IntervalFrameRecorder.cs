using UnityEngine;

namespace ParkingGame.Common
{
    /// <summary>
    /// Records an object into a ring of records, one every recordInterval seconds, and sets it
    /// back to any time between two records with the progress between them.
    /// </summary>
    public abstract class IntervalFrameRecorder<TRecord> : MonoBehaviour, IObjectStateRecorder where TRecord : class, IFrameRecord
    {
        [SerializeField]
        protected float recordInterval = 0.3f;

        /// <summary>The slot last written.</summary>
        int lastIndex;
        float nextRecordTime;

        public abstract IObjectState ObjectState { get; }

        /// <summary>The ring of records, made by the subclass in InitObject.</summary>
        public abstract TRecord[] Records { get; }

        public float BufferLengthSeconds { get; private set; }

        /// <summary>
        /// Registers with the GameStateRecorder while recording is enabled.
        /// </summary>
        protected virtual void Awake()
        {
            if (GameStateRecorder.Instance != null && GameStateRecorder.Instance.RecordingEnabled)
            {
                GameStateRecorder.Instance.RegisterRecorder(this);
            }
        }

        void OnDestroy()
        {
            if (GameStateRecorder.Instance != null)
            {
                GameStateRecorder.Instance.DeregisterRecorder(this);
            }
        }

        public virtual void InitObject(float bufferLengthSeconds)
        {
            BufferLengthSeconds = bufferLengthSeconds;
            lastIndex = -1;
            nextRecordTime = 0f;
        }

        /// <summary>
        /// Marks every record empty.
        /// </summary>
        public virtual void Reset()
        {
            DropRecordsAfter(-1f);
        }

        /// <summary>
        /// Takes a record at the rewind start, so that the rewind begins from the present.
        /// </summary>
        public virtual void StartRewind(float time)
        {
            nextRecordTime = time;
            RecordFrame(time);
        }

        public virtual void StopRewind(float time)
        {
            DropRecordsAfter(time);
        }

        /// <summary>
        /// Marks the records after that time empty; the next record follows the last one kept.
        /// </summary>
        void DropRecordsAfter(float time)
        {
            TRecord[] records = Records;
            lastIndex = -1;
            for (int i = 0; i < records.Length; i++)
            {
                if (records[i].FrameTime > time)
                {
                    records[i].FrameTime = -1f;
                }
                else if (records[i].FrameTime >= 0f && (lastIndex < 0 || records[i].FrameTime > records[lastIndex].FrameTime))
                {
                    lastIndex = i;
                }
            }
            nextRecordTime = lastIndex < 0 ? 0f : records[lastIndex].FrameTime + recordInterval;
        }

        /// <summary>
        /// Writes the next slot of the ring once recordInterval has passed since the last record.
        /// </summary>
        public virtual void RecordFrame(float time)
        {
            if (time < nextRecordTime)
            {
                return;
            }
            lastIndex = (lastIndex + 1) % Records.Length;
            TRecord record = Records[lastIndex];
            SetRecordValue(time, ref record);
            Records[lastIndex] = record;
            nextRecordTime = time + recordInterval;
        }

        /// <summary>
        /// Sets the object between the last record at or before that time and the one after it;
        /// to the oldest record when none is that old.
        /// </summary>
        public virtual void SetFrame(float time)
        {
            TRecord record = null;
            TRecord recordNext = null;
            foreach (TRecord candidate in Records)
            {
                if (candidate.FrameTime < 0f)
                {
                    continue;
                }
                if (candidate.FrameTime <= time)
                {
                    if (record == null || candidate.FrameTime > record.FrameTime) record = candidate;
                }
                else if (recordNext == null || candidate.FrameTime < recordNext.FrameTime)
                {
                    recordNext = candidate;
                }
            }
            if (record == null)
            {
                if (recordNext == null)
                {
                    return;
                }
                record = recordNext;
                recordNext = null;
            }
            float progress = recordNext == null ? 0f : (time - record.FrameTime) / (recordNext.FrameTime - record.FrameTime);
            SetObjectState(record, recordNext, progress);
        }

        protected abstract void SetObjectState(TRecord record, TRecord recordNext, float progress);

        protected abstract void SetRecordValue(float time, ref TRecord record);
    }
}
