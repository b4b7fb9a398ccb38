using UnityEngine;

/// <summary>
/// A command run by the UI button on its object: a click calls HandleButtonUp.
/// </summary>
public class ButtonCommand : MonoBehaviour
{
    UnityEngine.UI.Button button;

    void Awake()
    {
        button = GetComponent<UnityEngine.UI.Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    void OnDestroy()
    {
        if (button != null)
        {
            button.onClick.RemoveListener(OnClick);
        }
    }

    void OnClick()
    {
        HandleButtonUp(button);
    }

    protected virtual void HandleButtonUp(UnityEngine.UI.Button button)
    {
    }
}
