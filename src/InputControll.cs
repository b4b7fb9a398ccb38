using UnityEngine;

/// <summary>
/// An on-screen control. It registers with PlayerInput under its object's name (Throttle, Brakes,
/// Steer, ...), which then reads its Value.
/// </summary>
public class InputControll : MonoBehaviour
{
    public float Value { get; set; }

    void Awake()
    {
        PlayerInput.Instance.RegisterControll(this);
    }
}
