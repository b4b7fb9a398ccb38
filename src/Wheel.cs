using UnityEngine;

/// <summary>
/// A wheel of a trailer; its first child is the slot a towed car's wheel sits in. It keeps the
/// skidmarks it was given last; it draws nothing.
/// </summary>
public class Wheel : MonoBehaviour
{
    /// <summary>The skidmarks last given to SetSkidmarks.</summary>
    public Skidmarks Skidmarks { get; private set; }

    public void SetSkidmarks(Skidmarks skidmarks)
    {
        Skidmarks = skidmarks;
    }
}
