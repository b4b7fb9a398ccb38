/// <summary>
/// Holds time-indexed change histories of an animator's state hash, normalized time and transform
/// for replay.
/// </summary>
public class AnimatorState : IObjectState
{
    public ValueChangeTracker<float> stateNormalizedTime;
    public ValueChangeTracker<int> stateHash;

    public ValueChangeTracker<UnityEngine.Vector3> position;
    public ValueChangeTracker<UnityEngine.Quaternion> rotation;
    public ValueChangeTracker<UnityEngine.Vector3> scale;
}
