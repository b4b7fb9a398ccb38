using UnityEngine;

/// <summary>
/// One touch on the screen, handed to the collider it hit.
/// </summary>
public class ObserverTouch
{
    public Vector2 position;
}
