/*
 * Records and replays an ICheckpointExtension's IsRegistered and IsActive flags for rewind.
 * RecordFrame stores a change only when a flag differs from the last stored value. SetFrame reads
 * both flags back for a time and passes them to the extension's ResetState. The rewind start and
 * stop calls hand over to CleanForRewind and the parameterless ResetState, and InitObject must run
 * first since it creates the trackers.
 */
using UnityEngine;
using ParkingGame.Waypoints;

public class ICheckpointState : IObjectState
{
    public ValueChangeTracker<bool> isRegisteredChanges;
    public ValueChangeTracker<bool> isActiveChanges;

    public float waypointChangeTime;
}

public class ICheckpointStateRecorder : MonoBehaviour, IObjectStateRecorder
{
    private ICheckpointState checkpointState;
    private ICheckpointExtension checkpoint;

    private bool isRegistered;
    private bool isActive;

    public IObjectState ObjectState { get { return checkpointState; } }

    public float BufferLengthSeconds { get; private set; }

    /// <summary>
    /// Registers only while recording is enabled; otherwise the extension is never looked up.
    /// </summary>
    void Awake()
    {
        if ((GameStateRecorder.Instance != null) && GameStateRecorder.Instance.RecordingEnabled)
        {
            checkpoint = GetComponent<ICheckpointExtension>();

            isRegistered = false;
            isActive = false;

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

    public void Reset()
    {
        isRegistered = false;
        isActive = false;

        checkpointState.isActiveChanges.RemoveToTime(0f);
        checkpointState.isRegisteredChanges.RemoveToTime(0f);
    }

    public void InitObject(float bufferLengthSeconds)
    {
        BufferLengthSeconds = bufferLengthSeconds;

        checkpointState = new ICheckpointState();
        checkpointState.isActiveChanges = new ValueChangeTracker<bool>(false);
        checkpointState.isRegisteredChanges = new ValueChangeTracker<bool>(false);
    }

    public void StartRewind(float time)
    {
        // Records the current flags before the extension is cleaned, so the last values before
        // rewind are kept.
        RecordFrame(time);
        checkpoint.CleanForRewind();
    }

    public void StopRewind(float time)
    {
        // The changes recorded after that time no longer count.
        checkpointState.isActiveChanges.RemoveToTime(time);
        checkpointState.isRegisteredChanges.RemoveToTime(time);
        checkpoint.ResetState();
    }

    public void RecordFrame(float time)
    {
        if (checkpoint != null)
        {
            if (isRegistered != checkpoint.IsRegistered)
            {
                isRegistered = checkpoint.IsRegistered;
                checkpointState.isRegisteredChanges.AddChange(time, checkpoint.IsRegistered);
            }

            if (isActive != checkpoint.IsActive)
            {
                isActive = checkpoint.IsActive;
                checkpointState.isActiveChanges.AddChange(time, checkpoint.IsActive);
            }
        }
    }

    public void SetFrame(float time)
    {
        // Updating the local copies makes later RecordFrame comparisons start from the restored
        // values rather than the pre-rewind ones.
        isActive = checkpointState.isActiveChanges.GetValue(time);
        isRegistered = checkpointState.isRegisteredChanges.GetValue(time);
        checkpoint.ResetState(isActive, isRegistered);
    }
}
