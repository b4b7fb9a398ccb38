/*
 * Drives the loaded vehicle through a car wash using a hidden singleton rigidbody joined to the
 * car. The controller copies the car's yaw and position, attaches to the car's rigidbody with a
 * CharacterJoint, and moves forward while throttle is positive until it is within 0.1 units of the
 * next point CarWash supplies. It subscribes to CarWash events. A phase start blocks player input,
 * a phase end fetches the next point and resumes, and the wash end detaches. For rewind, it
 * detaches first, and on stop it reattaches and re-activates from the state that ReapplyState
 * restored.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Rigidbody))]
public class CarWashCarController : MonoBehaviour
{
    #region Singleton
    public static CarWashCarController Instance;

    /// <summary>
    /// The first instance claims Instance; any later one destroys only this component, not its
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);
    }
    #endregion

    #region private variables
    PlayerInput input;

    Rigidbody myRigidbody;
    Transform myTransform;

    CharacterJoint myCharacterJoint;
    #endregion

    #region public variables
    /// <summary>
    /// Gates driving in FixedUpdate; it is cleared on arrival, at wash end and when a new vehicle
    /// loads with a joint present.
    /// </summary>
    public bool enable;
    /// <summary>
    /// Target ray distance to the ground below; SetControllerPosition overwrites it with the height
    /// measured when attaching.
    /// </summary>
    public float distanceToKeepOffTheGround = 0.65f;

    /// <summary>
    /// Writes only the backing flag; it neither adds nor removes the joint.
    /// </summary>
    public bool JointConnected { get { return jointConnected; } set { jointConnected = value; } }
    /// <summary>
    /// Scaled by the fixed timestep, so 20 with a 0.02 s step gives a velocity of 0.4 units per
    /// second.
    /// </summary>
    public float speed = 20;
    /// <summary>
    /// Horizontal distance to pointToGetTo from the last check.
    /// </summary>
    public float distance;
    public CarWash.CarWashState currentCarWashState = CarWash.CarWashState.Uninitialized;


    #endregion

    #region local variables
    Transform carTransform;
    CarWashTextureSwapper textureSwap;
    Rigidbody carRigidbody;
    RaycastHit hit;

    int layerMaskToCollideWith;

    CarWash activeCarWash;

    bool jointConnected;

    /// <summary>
    /// Its y is replaced by the controller's own height before each distance check, so only
    /// horizontal distance counts.
    /// </summary>
    Vector3 pointToGetTo;
    #endregion

    #region Events 
    public event Action CarControllerActivated;
    public event Action CarControllerDectivated;
    public event Action GoingToDestination;
    public event Action GotToDestination;

    private void OnCarControllerActivated()
    {
        if (CarControllerActivated != null)
            CarControllerActivated();
    }
    private void OnCarControllerDectivated()
    {
        if (CarControllerDectivated != null)
            CarControllerDectivated();
    }
    private void OnGoingToDestination()
    {
        if (GoingToDestination != null)
            GoingToDestination();
    }
    private void OnGotToDestination()
    {
        if (GotToDestination != null)
            GotToDestination();
    }
    #endregion
    #region Mono
    private void Start()
    {
        input = PlayerInput.Instance;
        // Without PlayerInput the component disables itself, so FixedUpdate never runs.
        if (input == null)
        {
            this.enabled = false;
            return;
        }
        myRigidbody = GetComponent<Rigidbody>();
        // Kinematic until SetJoint attaches the car, so physics does not move it while idle.
        myRigidbody.isKinematic = true;

        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded += Instance_VehicleLoaded;
        }

        // Vertical position is frozen for physics; ground height is instead corrected by moving
        // the transform directly.
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
        myTransform = transform;

        // Ground raycasts hit only the Default layer.
        layerMaskToCollideWith = 1 << LayerMask.NameToLayer("Default");
    }

    void OnDestroy()
    {
        if (ParkingGame.Gameplay.GameManager.Instance != null)
        {
            ParkingGame.Gameplay.GameManager.Instance.VehicleLoaded -= Instance_VehicleLoaded;
        }

        // Unsubscribes from a wash that is still subscribed, so a destroyed controller receives no
        // further wash events.
        if (activeCarWash != null)
        {
            activeCarWash.PhaseStarted -= ActiveCarWash_PhaseStarted;
            activeCarWash.PhaseEnded -= ActiveCarWash_PhaseEnded;
            activeCarWash.WashEnded -= ActiveCarWash_WashEnded;
            activeCarWash.StateChanged -= ActiveCarWash_StateChanged;
        }
    }

    void FixedUpdate()
    {
        if (enable)
        {
            // When throttle drops to zero, the last velocity set is left unchanged.
            if (input.Throttle > 0)
            {
                myRigidbody.velocity = myTransform.forward * (speed) * Time.fixedDeltaTime;
            }

            // Casts up to 5 units straight down from the controller.
            if (Physics.Raycast(myTransform.position, myTransform.up * -1, out hit, 5, layerMaskToCollideWith))
            {
                // if the hit distance is not what it needs to be... keep yourself off the ground                
                if (hit.distance > distanceToKeepOffTheGround || hit.distance < distanceToKeepOffTheGround)
                {
                    // Moves by the error from the target: a hit at 0.8 with a target of 0.65
                    // lowers it by 0.15, and a hit at 0.5 raises it by 0.15.
                    myTransform.localPosition -= Vector3.up * (hit.distance - distanceToKeepOffTheGround);
                }
            }
            CheckIfArrivedToDistance();
        }
        else
        {
            // While not enabled, the velocity is zeroed on every fixed step.
            myRigidbody.velocity =  Vector3.zero;
        }
    }
    #endregion

    /// <summary>
    /// Needs carTransform and carRigidbody from a VehicleLoaded event and an existing
    /// CarWash.Instance. It keeps only the car's yaw, snaps to the car's position, and then steps
    /// forward.
    /// </summary>
    public void SetControllerPosition()
    {
        myTransform.rotation = carTransform.rotation;
        Vector3 temp = myTransform.eulerAngles;
        temp.x = 0;
        temp.z = 0;
        myTransform.eulerAngles = temp;
        myTransform.position = carTransform.position;

        // Steps ahead by the cab length over 3.5; a 3.5-unit cab gives 1 unit.
        myTransform.localPosition += (myTransform.forward * (ParkingGame.Gameplay.GameManager.Instance.VehicleSize.cabBounds.size.z / 3.5f));

        // The joint is attached before measuring, so the car is connected at the snapped pose.
        SetJoint();

        if (Physics.Raycast(myTransform.position, myTransform.up * -1, out hit, 5, layerMaskToCollideWith))
        {
            // The measured height becomes the hover target, so FixedUpdate holds the controller at
            // this attach height.
            distanceToKeepOffTheGround = hit.distance;
        }
        else
            Debug.LogError("no ground");


        SignToEvents(true);
    }

    public void SetCarSpeed(float carSpeed)
    {
        speed = carSpeed;
    }

    /// <summary>
    /// Turns off kinematic so the joint's forces act, then connects the joint to the car's
    /// rigidbody.
    /// </summary>
    private void SetJoint()
    {
        myRigidbody.isKinematic = false;
        myCharacterJoint = gameObject.AddComponent<CharacterJoint>();
        myCharacterJoint.autoConfigureConnectedAnchor = true;

        myCharacterJoint.connectedBody = carRigidbody;

        jointConnected = true;

        myCharacterJoint.autoConfigureConnectedAnchor = true;
    }

    /// <summary>
    /// With true, it takes CarWash.Instance and subscribes. With false, it unsubscribes and clears
    /// activeCarWash, which makes Activate do nothing until the next subscription.
    /// </summary>
    private void SignToEvents(bool val)
    {
        if (val)
        {
            activeCarWash = CarWash.Instance;
            activeCarWash.PhaseStarted += ActiveCarWash_PhaseStarted;
            activeCarWash.PhaseEnded += ActiveCarWash_PhaseEnded;
            activeCarWash.WashEnded += ActiveCarWash_WashEnded;
            activeCarWash.StateChanged += ActiveCarWash_StateChanged;
        }
        else if (activeCarWash != null)
        {
            activeCarWash.PhaseStarted -= ActiveCarWash_PhaseStarted;
            activeCarWash.PhaseEnded -= ActiveCarWash_PhaseEnded;
            activeCarWash.WashEnded -= ActiveCarWash_WashEnded;
            activeCarWash.StateChanged -= ActiveCarWash_StateChanged;
            activeCarWash = null;
        }
    }

    /// <summary>
    /// Destroy removes the joint at the end of the frame. The deactivated event is raised even when
    /// no joint existed.
    /// </summary>
    public void DisconnectJoint()
    {
        if (myCharacterJoint != null)
        {
            myCharacterJoint.connectedBody = null;
            Destroy(myCharacterJoint);
        }
        jointConnected = false;
        myRigidbody.isKinematic = true;
        OnCarControllerDectivated();
    }

    /// <summary>
    /// Does nothing unless subscribed to a wash. Otherwise it takes the next point and the current
    /// wash state before enabling.
    /// </summary>
    public void Activate()
    {
        if (activeCarWash != null)
        {
            pointToGetTo = activeCarWash.GetNextPoint();
            currentCarWashState = activeCarWash.WashState;
            enable = true;
            OnCarControllerActivated();
        }
    }

    void CheckIfArrivedToDistance()
    {
        pointToGetTo.y = myTransform.position.y;
        distance = Vector3.Distance(myTransform.position, pointToGetTo);
        // For example, a distance of 0.08 counts as arrived: it raises GotToDestination and stops
        // driving until the next Activate or PhaseEnded.
        if (distance < 0.1f)
        {
            OnGotToDestination();
            enable = false;
        }
    }

    #region Event Handlers
    /// <summary>
    /// Caches the new car's rigidbody, transform and texture swapper, and matches its mass. A joint
    /// left from a previous car causes an unsubscribe, a detach and a stop.
    /// </summary>
    private void Instance_VehicleLoaded()
    {
        carRigidbody = ParkingGame.Gameplay.GameManager.Instance.Vehicle.GetComponent<Rigidbody>();
        carTransform = carRigidbody.transform;

        textureSwap = carTransform.GetComponentInChildren<CarWashTextureSwapper>();

        myRigidbody.isKinematic = true;
        myRigidbody.mass = carRigidbody.mass;

        if (myCharacterJoint != null)
        {
            SignToEvents(false);
            DisconnectJoint();
            enable = false;
        }
    }

    private void ActiveCarWash_PhaseStarted()
    {
        // Player input is blocked while a wash phase runs.
        input.IsEnabled = false;
    }

    private void ActiveCarWash_PhaseEnded()
    {
        // Fetches the next point and resumes both driving and input.
        pointToGetTo = activeCarWash.GetNextPoint();
        input.IsEnabled = true;
        enable = true;
    }

    private void ActiveCarWash_WashEnded()
    {
        enable = false;
        // Unsubscribes before detaching, so no further wash events reach this controller after the
        // wash ends.
        SignToEvents(false);
        input.IsEnabled = true;
        ParkingGame.Cameras.CameraSettingsManager.Instance.SetCameraPosition(ParkingGame.Cameras.RelativeCameraPosition.Back);
        DisconnectJoint();
    }

    private void ActiveCarWash_StateChanged()
    {
        currentCarWashState = activeCarWash.WashState;
    }
    #endregion


    #region Game State
    /// <summary>
    /// Forwards the rewind to the wash, then unsubscribes and detaches, so recorded frames can be
    /// applied without the joint.
    /// </summary>
    public void StartRewind()
    {
        if (activeCarWash != null)
        {
            activeCarWash.StartRewind();
        }

        SignToEvents(false);
        input.IsEnabled = true;        
        DisconnectJoint();                
    }

    /// <summary>
    /// Reads the state and joint flag that ReapplyState restored during the rewind, because
    /// StartRewind has already cleared jointConnected itself.
    /// </summary>
    public void StopRewind()
    {
        CarWash.CarWashState currentState = currentCarWashState;
        bool wasCarConnected = jointConnected;

        // reconnect
        if (currentState >= CarWash.CarWashState.Pre)
        {
            if (wasCarConnected)
            {                
                // Reattaching also re-subscribes to the wash. If the car was not connected,
                // activeCarWash is still null from StartRewind, so the wash is not told to stop
                // and Activate does nothing.
                SetControllerPosition();
            }

            if (activeCarWash != null)
            {
                activeCarWash.StopRewind(currentCarWashState);
            }

            // cars stationary here
            if (currentState == CarWash.CarWashState.Entrance  ||
                currentState == CarWash.CarWashState.Wash ||
                currentState == CarWash.CarWashState.Exit)
            {
                // In these states the car is treated as already at its point.
                OnGotToDestination();
            }

            if (currentState < CarWash.CarWashState.End)
            {
                // Before End, it resumes driving toward the wash's next point.
                Activate();
            }
        }
    }


    /// <summary>
    /// Replays recorded changes only when they differ from the current values. A joint change
    /// raises the activated or deactivated event and only sets the flag. A state at or before Begin
    /// shows dirty textures; any later state shows clean ones.
    /// </summary>
    public void ReapplyState(bool jointConnected, CarWash.CarWashState carWashState)
    {
        // if there's been a change in joint connection        
        if (jointConnected != this.JointConnected)
        {
            // set events so that textures are swapped at end of wash
            if (jointConnected)
            {
                OnCarControllerActivated();
            }
            else
            {
                OnCarControllerDectivated();
            }

            this.JointConnected = jointConnected;
        }

        // if there's been a change of car wash state
        if (carWashState != currentCarWashState)
        {
            if (textureSwap != null)
            {
                if (carWashState <= CarWash.CarWashState.Begin)
                {
                    textureSwap.SetDirtyTextures();
                }
                else
                {
                    textureSwap.SetCleanTexture();
                }
            }

            this.currentCarWashState = carWashState;
        }
    }
    #endregion
}
