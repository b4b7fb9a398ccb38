/// <summary>
/// One record of an IntervalFrameRecorder; FrameTime is the time it was taken, negative while it
/// holds nothing.
/// </summary>
public interface IFrameRecord
{
    float FrameTime { get; set; }
}
