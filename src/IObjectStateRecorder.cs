/// <summary>
/// Records one object's state for the GameStateRecorder and sets it back to a recorded time.
/// </summary>
public interface IObjectStateRecorder
{
    IObjectState ObjectState { get; }

    /// <summary>Seconds of history the recorder keeps, given by InitObject.</summary>
    float BufferLengthSeconds { get; }

    /// <summary>Drops everything recorded, for a new start of the level.</summary>
    void Reset();

    /// <summary>Makes a fresh state; called when the recorder is registered.</summary>
    void InitObject(float bufferLengthSeconds);

    /// <summary>The game stops at that time and rewinding begins.</summary>
    void StartRewind(float time);

    /// <summary>The game goes on from that time; what was recorded after it no longer counts.</summary>
    void StopRewind(float time);

    /// <summary>Records the object's state at that time.</summary>
    void RecordFrame(float time);

    /// <summary>Sets the object to its recorded state at that time.</summary>
    void SetFrame(float time);
}
