using ParkingGame.Gameplay;
using UnityEngine;

/// <summary>
/// Drives the vehicle's body from the player's input while canDrive is set and its engine runs:
/// throttle speeds it up along its forward, brakes slow it down, and it stops when driving is taken
/// away or the engine is stopped.
/// </summary>
public class TouchScreenCarController : MonoBehaviour
{
    public bool canDrive = true;
    public float maxSpeed = 10;
    public float acceleration = 5;

    Rigidbody body;
    Vehicle vehicle;

    void Start()
    {
        body = GetComponentInParent<Rigidbody>();
        vehicle = GetComponentInParent<Vehicle>();
    }

    void FixedUpdate()
    {
        if (!canDrive || !vehicle.IsEngineRunning)
        {
            body.velocity = Vector3.zero;
            return;
        }
        float speed = Vector3.Dot(body.velocity, transform.forward);
        speed = Mathf.MoveTowards(speed, 0, PlayerInput.Instance.Brakes * acceleration * Time.fixedDeltaTime);
        speed += PlayerInput.Instance.Throttle * acceleration * Time.fixedDeltaTime;
        body.velocity = transform.forward * Mathf.Clamp(speed, -maxSpeed, maxSpeed);
    }
}
