using System;
using System.Collections;
using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// The car wash station. It makes a loaded vehicle dirty and waits for it; when the vehicle enters
/// its trigger it puts the car on the path (facing from the first point to the second, on the line
/// through the first), links the wash controller to the car and starts it. Each time the controller
/// reaches the next path point the station moves WashState on and runs that point's phase (input
/// off for phaseDuration seconds; the Entrance phase cleans the car, as a rewind shows it);
/// reaching the last point ends the wash.
/// </summary>
public class CarWash : MonoBehaviour
{
    /// <summary>
    /// In the order of the wash: the controller and its recorder compare them.
    /// </summary>
    public enum CarWashState
    {
        Uninitialized,
        /// <summary>Waiting for the car.</summary>
        Pre,
        /// <summary>The car is driven in to the entrance point.</summary>
        Begin,
        Entrance,
        Wash,
        Exit,
        End
    }

    public static CarWash Instance { get; private set; }

    /// <summary>
    /// The points of the Entrance, Wash and Exit phases, then the way out.
    /// </summary>
    public Transform[] points;
    public float phaseDuration = 3f;

    public CarWashState WashState { get; private set; }

    public event Action PhaseStarted;
    public event Action PhaseEnded;
    public event Action WashEnded;
    public event Action StateChanged;

    int nextPoint;
    bool phaseRunning;
    CarWashTextureSwapper textureSwapper;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        CarWashCarController.Instance.GotToDestination += HandleGotToDestination;
    }

    void OnDestroy()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoaded;
        }
        if (CarWashCarController.Instance != null)
        {
            CarWashCarController.Instance.GotToDestination -= HandleGotToDestination;
        }
    }

    /// <summary>
    /// The path points in turn, from the entrance on.
    /// </summary>
    public Vector3 GetNextPoint()
    {
        return points[nextPoint++].position;
    }

    /// <summary>
    /// Stops the running phase and waits for a dirty car again, unless StopRewind gives a state in
    /// the wash.
    /// </summary>
    public void StartRewind()
    {
        WaitForCar();
    }

    /// <summary>
    /// Takes the wash up in the state the rewind stopped in. In a phase the controller reports its
    /// arrival again, which moves the state on to that phase and runs it from its start;
    /// GetNextPoint then gives the phase's point, where the car stands, and the one after it.
    /// </summary>
    public void StopRewind(CarWashState state)
    {
        bool inPhase = state >= CarWashState.Entrance && state <= CarWashState.Exit;
        nextPoint = Mathf.Max(0, state - CarWashState.Entrance);
        SetWashState(inPhase ? state - 1 : state);
    }

    void HandleVehicleLoaded()
    {
        textureSwapper = GameManager.Instance.Vehicle.GetComponentInChildren<CarWashTextureSwapper>();
        WaitForCar();
    }

    void WaitForCar()
    {
        StopAllCoroutines();
        phaseRunning = false;
        nextPoint = 0;
        SetWashState(CarWashState.Pre);
        if (textureSwapper != null) textureSwapper.SetDirtyTextures();
    }

    void OnTriggerEnter(Collider other)
    {
        if (WashState == CarWashState.Pre && other.GetComponentInParent<Vehicle>() == GameManager.Instance.Vehicle)
        {
            SetWashState(CarWashState.Begin);
            // The controller drives along the car's forward, so the car is put on the path first.
            Transform car = GameManager.Instance.Vehicle.transform;
            Vector3 along = points[1].position - points[0].position;
            along.y = 0;
            car.rotation = Quaternion.LookRotation(along);
            Vector3 side = Vector3.Cross(Vector3.up, along).normalized;
            car.position -= side * Vector3.Dot(car.position - points[0].position, side);
            CarWashCarController.Instance.SetControllerPosition();
            CarWashCarController.Instance.Activate();
        }
    }

    /// <summary>
    /// An arrival while a phase runs is the car standing at the phase's point and changes nothing.
    /// </summary>
    void HandleGotToDestination()
    {
        if (phaseRunning)
        {
            return;
        }
        SetWashState(WashState + 1);
        if (WashState == CarWashState.End)
        {
            if (WashEnded != null) WashEnded();
        }
        else
        {
            StartCoroutine(RunPhase());
        }
    }

    IEnumerator RunPhase()
    {
        phaseRunning = true;
        if (PhaseStarted != null) PhaseStarted();
        if (WashState == CarWashState.Entrance && textureSwapper != null) textureSwapper.SetCleanTexture();
        yield return new WaitForSeconds(phaseDuration);
        phaseRunning = false;
        if (PhaseEnded != null) PhaseEnded();
    }

    void SetWashState(CarWashState state)
    {
        WashState = state;
        if (StateChanged != null) StateChanged();
    }
}
