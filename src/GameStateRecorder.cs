using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// Records every registered object each FixedUpdate while the game runs and plays the recording
/// back on request: StartRewind stops the game time, RewindTo sets every object to a time within
/// the buffer, StopRewind lets the game and the recording go on from that time. A new start of
/// the level (LevelLoaded, GameRestart) clears the recording.
/// </summary>
public class GameStateRecorder : MonoBehaviour
{
    public enum RecorderState
    {
        /// <summary>The game does not run, nothing is recorded.</summary>
        Idle,
        Recording,
        Rewinding
    }

    public static GameStateRecorder Instance { get; private set; }

    public event Action<RecorderState> StateChanged;

    /// <summary>Seconds of the past a rewind can reach.</summary>
    public float bufferLengthSeconds = 10f;

    /// <summary>Recorders register only while it is on; nothing is recorded while it is off.</summary>
    public bool RecordingEnabled { get; set; } = true;

    public RecorderState State { get; private set; }

    /// <summary>The game time of the last recorded frame (while rewinding, of the rewind start).</summary>
    public float RecordedTime { get; private set; }

    /// <summary>The time the objects are set to while rewinding.</summary>
    public float RewindTime { get; private set; }

    /// <summary>The earliest time a rewind can go to.</summary>
    public float BufferStartTime
    {
        get { return Mathf.Max(0f, RecordedTime - bufferLengthSeconds); }
    }

    readonly List<IObjectStateRecorder> recorders = new List<IObjectStateRecorder>();
    float timeScaleBeforeRewind;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded += ResetRecording;
            GameManager.Instance.GameRestart += ResetRecording;
        }
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= ResetRecording;
            GameManager.Instance.GameRestart -= ResetRecording;
        }
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Adds the recorder and gives it a fresh state with the buffer length.
    /// </summary>
    public void RegisterRecorder(IObjectStateRecorder recorder)
    {
        recorders.Add(recorder);
        recorder.InitObject(bufferLengthSeconds);
    }

    public void DeregisterRecorder(IObjectStateRecorder recorder)
    {
        recorders.Remove(recorder);
    }

    void FixedUpdate()
    {
        if (State == RecorderState.Rewinding)
        {
            return;
        }
        if (!RecordingEnabled || GameManager.Instance == null || !GameManager.Instance.IsGameStarted)
        {
            SetState(RecorderState.Idle);
            return;
        }
        SetState(RecorderState.Recording);
        RecordedTime += Time.fixedDeltaTime;
        ForEachRecorder(recorder => recorder.RecordFrame(RecordedTime));
    }

    /// <summary>
    /// Stops the game time at the last recorded frame and starts rewinding from there.
    /// </summary>
    public void StartRewind()
    {
        if (State != RecorderState.Recording)
        {
            return;
        }
        RewindTime = RecordedTime;
        ForEachRecorder(recorder => recorder.StartRewind(RecordedTime));
        timeScaleBeforeRewind = Time.timeScale;
        Time.timeScale = 0f;
        SetState(RecorderState.Rewinding);
    }

    /// <summary>
    /// Sets every object to its state at that time, kept within the buffer.
    /// </summary>
    public void RewindTo(float time)
    {
        if (State != RecorderState.Rewinding)
        {
            return;
        }
        RewindTime = Mathf.Clamp(time, BufferStartTime, RecordedTime);
        ForEachRecorder(recorder => recorder.SetFrame(RewindTime));
    }

    /// <summary>
    /// Ends the rewind at the time gone to: the game time runs again and recording goes on from
    /// there.
    /// </summary>
    public void StopRewind()
    {
        if (State != RecorderState.Rewinding)
        {
            return;
        }
        ForEachRecorder(recorder => recorder.StopRewind(RewindTime));
        RecordedTime = RewindTime;
        Time.timeScale = timeScaleBeforeRewind;
        SetState(RecorderState.Recording);
    }

    void ResetRecording()
    {
        if (State == RecorderState.Rewinding)
        {
            Time.timeScale = timeScaleBeforeRewind;
        }
        RecordedTime = 0f;
        ForEachRecorder(recorder => recorder.Reset());
        SetState(RecorderState.Idle);
    }

    /// <summary>
    /// By index, so that a recorder may register or deregister during the call.
    /// </summary>
    void ForEachRecorder(Action<IObjectStateRecorder> call)
    {
        for (int i = 0; i < recorders.Count; i++)
        {
            call(recorders[i]);
        }
    }

    void SetState(RecorderState state)
    {
        if (State != state)
        {
            State = state;
            if (StateChanged != null) StateChanged(state);
        }
    }
}
