using UnityEngine;

/// <summary>
/// A window of the menus: Open and Close show and hide its object and tell the MenuManager.
/// </summary>
public class MenuWindow : MonoBehaviour
{
    public void Open()
    {
        gameObject.SetActive(true);
        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.OnMenuOpened(this);
        }
    }

    public void Close()
    {
        gameObject.SetActive(false);
        if (MenuManager.Instance != null)
        {
            MenuManager.Instance.OnMenuClosed(this);
        }
    }
}
