using UnityEngine;

/// <summary>
/// Turns the player's drags into camera moves; BlockTouches stops it taking touches.
/// </summary>
public class DragObserver : MonoBehaviour
{
    public static bool BlockTouches;

    public static DragObserver Instance { get; private set; }

    public Camera Cam;

    void Awake()
    {
        Instance = this;
    }
}
