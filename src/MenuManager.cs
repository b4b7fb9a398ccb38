/*
 * Relays menu window opens and closes to listeners through one scene instance. MenuWindow calls
 * OnMenuOpened and OnMenuClosed.
 */
using System;
using UnityEngine;

/// <summary>
/// Tells listeners when a menu window opens or closes.
/// </summary>
public class MenuManager : MonoBehaviour
{
    public static MenuManager Instance { get; private set; }

    public event Action<MenuWindow> MenuOpened;
    public event Action<MenuWindow> MenuClosed;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        // Clears Instance only if it still points here, so a newer instance set in its own Awake
        // is not wiped.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void OnMenuOpened(MenuWindow window)
    {
        if (MenuOpened != null)
        {
            MenuOpened(window);
        }
    }

    public void OnMenuClosed(MenuWindow window)
    {
        if (MenuClosed != null)
        {
            MenuClosed(window);
        }
    }
}
