using UnityEngine;

/// <summary>
/// The camera on the car inside the wash: on (IsActive, its Camera enabled) from the car's arrival
/// at the entrance point to the end of the wash, off otherwise.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CarWashCameraController : MonoBehaviour
{
    public static CarWashCameraController Instance { get; private set; }

    public bool IsActive { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        CarWash.Instance.StateChanged += HandleStateChanged;
        HandleStateChanged();
    }

    void OnDestroy()
    {
        if (CarWash.Instance != null)
        {
            CarWash.Instance.StateChanged -= HandleStateChanged;
        }
    }

    void HandleStateChanged()
    {
        CarWash.CarWashState state = CarWash.Instance.WashState;
        IsActive = state >= CarWash.CarWashState.Entrance && state < CarWash.CarWashState.End;
        GetComponent<Camera>().enabled = IsActive;
    }
}
