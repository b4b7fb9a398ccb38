using System;
using UnityEngine;

/// <summary>
/// The game's touch button: a touch released on its collider raises ButtonUp.
/// </summary>
public class Button : MonoBehaviour
{
    public event Action<Button> ButtonUp;

    protected virtual void Start()
    {
    }

    public virtual void HandleColliderTouchUp(ObserverTouch touch)
    {
        if (ButtonUp != null)
        {
            ButtonUp(this);
        }
    }
}
