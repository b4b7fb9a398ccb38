using UnityEngine;

/// <summary>
/// A wheel of a trailer; its first child is the slot a towed car's wheel sits in. It leaves the
/// trail of the skidmarks it was given last.
/// </summary>
public class Wheel : MonoBehaviour
{
    /// <summary>The trail this wheel leaves on the ground it is on.</summary>
    public Skidmarks Skidmarks { get; private set; }

    public void SetSkidmarks(Skidmarks skidmarks)
    {
        Skidmarks = skidmarks;
    }
}
