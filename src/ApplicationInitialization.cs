using System;
using UnityEngine;

/// <summary>
/// Initializes the application when the first scene starts: IsInitialized is set and
/// InitializedEvent raised once. Refresh tells listeners that remote values changed.
/// </summary>
public class ApplicationInitialization : MonoBehaviour
{
    public static bool IsInitialized { get; private set; }

    public static event Action InitializedEvent;

    public static event Action Refresh;

    void Start()
    {
        if (IsInitialized)
        {
            return;
        }
        IsInitialized = true;
        if (InitializedEvent != null)
        {
            InitializedEvent();
        }
    }

    public static void OnRefresh()
    {
        if (Refresh != null)
        {
            Refresh();
        }
    }
}
