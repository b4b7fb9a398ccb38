/*
 * Records and replays an ExtendableCheckpoint for rewind. RecordFrame logs changes of its enabled
 * flag and isRegistered into change trackers and stores the time it first became visited; SetFrame
 * writes those values back for a given time. InitObject must run before any other call, since it
 * creates the state object. StartRewind records one last frame and stops the checkpoint's
 * extension, and StopRewind trims the history and lets an unvisited checkpoint resubscribe.
 */
using UnityEngine;
using ParkingGame.Waypoints;

public class ExtendableCheckpointState : IObjectState
{
    public ValueChangeTracker<bool> scriptEnabledChanges;
    public ValueChangeTracker< bool > isRegistered;

    /// <summary>
    /// Time at which the visit was first recorded; replay treats the checkpoint as visited from
    /// this time on.
    /// </summary>
    public float waypointChangeTime;
}

public class ExtendableCheckpointStateRecorder : MonoBehaviour, IObjectStateRecorder
{
    private ExtendableCheckpointState checkpointState;
    private ExtendableCheckpoint checkpoint;

    private bool checkpointVisitRecorded;
    private bool checkpointIsRegistered;

    private bool lastEnabledValue;

    public IObjectState ObjectState { get { return checkpointState; } }

    public float BufferLengthSeconds { get; private set; }

    /// <summary>
    /// Registers only while recording is enabled; otherwise checkpoint stays null and RecordFrame
    /// does nothing.
    /// </summary>
    void Awake()
    {
        if ((GameStateRecorder.Instance != null) && GameStateRecorder.Instance.RecordingEnabled)
        {
            checkpoint = GetComponent<ExtendableCheckpoint>();

            lastEnabledValue = false;

            checkpointVisitRecorded = false;
            checkpointIsRegistered = false;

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
        lastEnabledValue = false;

        checkpointVisitRecorded = false;
        checkpointIsRegistered = false;

        checkpointState.scriptEnabledChanges.RemoveToTime(0f);
        checkpointState.isRegistered.RemoveToTime(0f);
    }

    public void InitObject(float bufferLengthSeconds)
    {
        BufferLengthSeconds = bufferLengthSeconds;

        checkpointState = new ExtendableCheckpointState();
        checkpointState.scriptEnabledChanges = new ValueChangeTracker<bool>(false);
        checkpointState.isRegistered = new ValueChangeTracker<bool>(false);
    }

    public void StartRewind(float time)
    {
        RecordFrame(time);
        checkpoint.StartRewind();
    }

    public void StopRewind(float time)
    {
        // If the rewind ended before the visit, the visit time is forgotten so the next visit is
        // recorded again.
        if (!checkpoint.IsVisited && checkpointVisitRecorded)
        {
            checkpointVisitRecorded = false;
        }

        // Syncs with the current enabled flag, so the next RecordFrame does not log a change that
        // replay itself produced.
        lastEnabledValue = checkpoint.enabled;

        // The changes recorded after that time no longer count.
        checkpointState.scriptEnabledChanges.RemoveToTime(time);
        checkpointState.isRegistered.RemoveToTime(time);

        if(!checkpointVisitRecorded)
        {
            checkpoint.ResetOnRewind();
        }
    }

    /// <summary>
    /// Logs a value only when it differs from the last one logged, so the trackers hold changes
    /// rather than one entry per frame.
    /// </summary>
    public void RecordFrame(float time)
    {
        if (checkpoint != null)
        {
            if (!checkpointVisitRecorded && checkpoint.IsVisited)
            {
                checkpointState.waypointChangeTime = time;
                checkpointVisitRecorded = true;
            }

            if (checkpointIsRegistered != checkpoint.isRegistered)
            {
                checkpointIsRegistered = checkpoint.isRegistered;
                checkpointState.isRegistered.AddChange(time, checkpoint.isRegistered);
            }

            if (lastEnabledValue != checkpoint.enabled)
            {
                lastEnabledValue = checkpoint.enabled;
                checkpointState.scriptEnabledChanges.AddChange(time, checkpoint.enabled);
            }
           
        }
    }

    public void SetFrame(float time)
    {
        // IsVisited and enabled are replayed only after a visit was recorded. Each crossing of the
        // visit time toggles IsVisited and notifies the WaypointManager.
        if (checkpointVisitRecorded)
        {
            if (!checkpoint.IsVisited && time >= checkpointState.waypointChangeTime)
            {
                checkpoint.IsVisited = true;
                WaypointManager.Instance.WaypointStateChanged(checkpoint);
            }
            else if (checkpoint.IsVisited && time < checkpointState.waypointChangeTime)
            {
                checkpoint.IsVisited = false;
                WaypointManager.Instance.WaypointStateChanged(checkpoint);
            }

            checkpoint.enabled = checkpointState.scriptEnabledChanges.GetValue(time);
        }

        // isRegistered is always restored, so ResetOnRewind later knows whether to resubscribe.
        checkpointIsRegistered = checkpointState.isRegistered.GetValue(time);
        checkpoint.isRegistered = checkpointIsRegistered;
    }
}
