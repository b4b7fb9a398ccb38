/*
 * Collects driving and helicopter input into one shared object. Values come either from on-screen
 * controls registered by name or, when UseRemote is set, from fields written through the property
 * setters. IsEnabled gates most of these values. The lazily created instance hooks into
 * GameManager events: a loaded level enables input, and a loaded vehicle triggers
 * ApplySteeringSettings, which derives the static sensitivity range and then raises
 * InputSettingsLoaded. Gear changes go out through ActionInputRegistered, and steering values can
 * be broadcast through SteerInputRegistered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ParkingGame.Gameplay;

public class PlayerInput
{
    public enum InputActions
    {
        GearUp,
        GearDown,
        Handbrake,
        Engine
    }

    /// <summary>
    /// Event, triggered when new input is registered for steering
    /// </summary>
    public event System.Action<float> SteerInputRegistered;

    /// <summary>
    /// Public so code outside this class can broadcast a steering value; the null check makes it a
    /// no-op when nobody has subscribed.
    /// </summary>
    public void OnSteerInputRegistered(float steerValue)
	{
		if (SteerInputRegistered != null)
			SteerInputRegistered(steerValue);
	}

    /// <summary>
    /// Event, triggered when new input is registered for some action
    /// </summary>
    public event System.Action<InputActions, object[]> ActionInputRegistered;

    /// <summary>
    /// Because of params, callers can leave out the extra arguments, as GearUp and GearDown do;
    /// subscribers then receive an empty array rather than null.
    /// </summary>
    public void OnActionInputRegistered(InputActions inputAction, params object[] param)
	{
		if (ActionInputRegistered != null)
			ActionInputRegistered(inputAction, param);
	}

    /// <summary>
    /// Event, triggered when vehicle steering settings has been applied
    /// </summary>
    public event System.Action InputSettingsLoaded;

    /// <summary>
    /// Private, so only ApplySteeringSettings raises this event, and it does so after the static
    /// sensitivity range and ManualReverse have been updated.
    /// </summary>
    private void OnInputSettingsLoaded()
    {
        if (InputSettingsLoaded != null)
            InputSettingsLoaded();
    }

    /// <summary>
    /// Min steer sensitivity of the current vehicle
    /// </summary>
	public static float minSteerSensitivity = 0.35f;

    /// <summary>
    /// Max steer sensitivity of the current vehicle
    /// </summary>
    public static float maxSteerSensitivity = 1.25f;

    /// <summary>
    /// Only stored and returned through ReverseSteering; this class never applies it to any input
    /// value.
    /// </summary>
    protected bool _reverseSteering = false;

    private static PlayerInput instance;

    /// <summary>
    /// Singltone instance
    /// </summary>
    public static PlayerInput Instance
    {
        get
        {
            // Created on first access; since the constructor is private, this getter is the only
            // way to obtain the object.
            if (instance == null)
            {
                instance = new PlayerInput();
            }
            return instance;
        }    
    }

    /// <summary>
    /// These fields are written by the property setters and returned only while UseRemote is true;
    /// otherwise they are kept but ignored. All start at zero.
    /// </summary>
    private float remoteSteer = 0;
    private float remoteThrottle;
    private float remoteBrakes;
    private float remoteHandBrake;
    private float remoteCyclicUpDown;
    private float remoteCyclicLeftRight;
	private float remoteTailRotor;
	
    /// <summary>
    /// Specify if user input will be translated from device or will be overwritten by Network driver code
    /// </summary>
    public bool UseRemote { get; set; }

    private PlayerInput()
    {
        // Subscribing to InstanceInit lets Init run again once a GameManager exists, because Init
        // skips its subscriptions when GameManager.Instance is still null at construction time.
        GameManager.InstanceInit += HandleInstanceInit;
        Init();
    }

    /// <summary>
    /// Specifies the vehicle reverse direction
    /// </summary>
    public bool ReverseSteering
    {
        get
        {
            return _reverseSteering;
        }
        set
        {
            _reverseSteering = value;
        }
    }

    public bool ManualReverse
    {
        get
        {
            // No local state: both reads and writes go straight to the current vehicle, so a
            // vehicle must be loaded before either is used.
            return GameManager.Instance.Vehicle.ManualReverse; 
        }
        set
        {
            GameManager.Instance.Vehicle.ManualReverse = value;
        }
    }

    private float steeringSensitivity = 0.8f;

    public float SteeringSensitivity
    {
        get
        {
            return steeringSensitivity;
        }
        set
        {
            this.steeringSensitivity = value;
            // The value is always stored here, but it reaches a vehicle only if one is loaded at
            // the moment of setting; a vehicle loaded later is not updated by this setter.
            if (GameManager.Instance.Vehicle != null)
            {
                GameManager.Instance.Vehicle.SteeringSensitivity = steeringSensitivity;
            }
        }
    }
    
    #region User Input

    /// <summary>
    /// Keyed by each control's name, which must match the fixed keys used by the control getters
    /// below (Throttle, Brakes, HandBrake, Steer, TailRotor, CyclicUpDown, CyclicLeftRight);
    /// controls with other names are stored but never read here.
    /// </summary>
    private Dictionary<string, InputControll> controlls = new Dictionary<string, InputControll>();

    /// <summary>
    /// Gets the final input value for steering
    /// </summary>
    public float Steer
    {
        get
        {
            // Both branches return 0 while input is disabled, so a remote steer value is also
            // suppressed until IsEnabled becomes true.
            if (UseRemote)
            {
                if (!IsEnabled)
                    return 0;
                return remoteSteer;
            }

            else
            {
                if (!IsEnabled)
                    return 0;
                return GetDeviceSteerInput();
            }
        }
        set
        {
            // Writes only the remote value; the getter returns it only when UseRemote is true, so
            // setting Steer in device mode has no visible effect.
            remoteSteer = value;
        }
    }
    
    /// <summary>
    /// Gets the final input value for throttle
    /// </summary>
    public float Throttle
    {
        get
        {
            // As with Steer, disabled input yields zero throttle in both modes.
            if (UseRemote)
            {
                if (!IsEnabled)
                    return 0;
                return remoteThrottle;
            }

            else
            {
                if (!IsEnabled)
                    return 0;
                return GetDeviceThrottleInput();
            }
        }
        set
        {
            remoteThrottle = value;
        }
    }

    /// <summary>
    /// Gets the final input value for brakes
    /// </summary>
    public float Brakes
    {
        get
        {
            // Unlike Steer and Throttle, remote brakes pass through even while input is disabled;
            // only device mode forces the value to 1 when disabled.
            if (UseRemote)
            {
                return remoteBrakes;
            }

            else
            {
                // Returning 1 rather than 0 reports full braking while input is disabled, for
                // example before a level has loaded.
                if (!IsEnabled)
                    return 1;

                return GetDeviceBrakesInput();
            }
        }
        set
        {
            remoteBrakes = value;
        }
    }

    /// <summary>
    /// Gets the final input value for handbrake
    /// </summary>
    public float HandBrake
	{
        get
        {
            // Follows the same rule as Brakes: remote values ignore IsEnabled, and device values
            // read 1 while disabled.
            if (UseRemote)
            {
                return remoteHandBrake;
            }

            else
            {
                if (!IsEnabled)
                    return 1;

                return GetDeviceHandBrakeInput();
            }
        }
        set
        {
            remoteHandBrake = value;
        }
	}
    
    /// <summary>
    /// Gets the final input value for helicopter cyclic up/down
    /// </summary>
    public float CyclicUpDown
    {
        get
        {
            // The helicopter inputs never check IsEnabled, so they pass through in both modes even
            // before a level has loaded.
            if (UseRemote)
            {
                return remoteCyclicUpDown;
            }

            else
            {
                return GetDeviceCyclicUpDownInput();
            }
        }
        set
        {
            remoteCyclicUpDown = value;
        }
    }

    /// <summary>
    /// Gets the final input value for helicopter cyclic left/right
    /// </summary>
    public float CyclicLeftRight
    {
        get
        {
            if (UseRemote)
            {
                return remoteCyclicLeftRight;
            }

            else
            {
                return GetDeviceCyclicLeftRightInput();
            }
        }
        set
        {
            remoteCyclicLeftRight = value;
        }
    }

    /// <summary>
    /// Gets the final input value for tail rotor
    /// </summary>
    public float TailRotor
    {
        get
        {
            if (UseRemote)
            {
                return remoteTailRotor;
            }
            else
            {
                return GetDeviceTailRotorInput();
            }
        }
        set
        {
            remoteTailRotor = value;
        }
    }

    /// <summary>
    /// If true Engine is enganged by default
    /// </summary>
    public bool Engine
    {
        get
        {
            // Constant false; nothing in this class ever turns it on.
            return false;
        }
    }
    
    #endregion
    
    /// <summary>
    /// Switch on/off user input at all
    /// </summary>
    public bool IsEnabled { get; set; }

    private InputControll throttle;
    /// <summary>
    /// Gets the throttle controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll ThrottleControll
    {
        get
        {
            // The control is cached after the first successful lookup. TryGetValue leaves the
            // field null when the key is absent, so a missing control is looked up again on every
            // access and is picked up as soon as it is registered. The other control getters work
            // the same way.
            if (throttle == null)
            {
                controlls.TryGetValue("Throttle", out throttle);
            }
            return throttle;
        }
    }

    private InputControll brakes;

    /// <summary>
    /// Gets the brakes controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll BrakesControll
    {
        get
        {
            if (brakes == null)
            {
                controlls.TryGetValue("Brakes", out brakes);
            }
            return brakes;
        }
    }

    private InputControll handBrake;
    /// <summary>
    /// Gets the hand brake controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll HandBrakeControll
    {
        get
        {
            if (handBrake == null)
            {
                controlls.TryGetValue("HandBrake", out handBrake);
            }
            return handBrake;
        }
    }

    private InputControll steer;
    /// <summary>
    /// Gets the steer controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll SteerControll
    {
        get
        {
            if (steer == null)
            {
                controlls.TryGetValue("Steer", out steer);
            }
            return steer;
        }
    }

    private InputControll tailRotor;

    /// <summary>
    /// Gets the tail rotor controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll TailRotorControll
    {
        get
        {
            if (tailRotor == null)
            {
                controlls.TryGetValue("TailRotor", out tailRotor);
            }
            return tailRotor;
        }
    }

    private InputControll cyclicUpDown;

    /// <summary>
    /// Gets the cyclic up/down controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll CyclicUpDownControll
    {
        get
        {
            if (cyclicUpDown == null)
            {
                controlls.TryGetValue("CyclicUpDown", out cyclicUpDown);
            }
            return cyclicUpDown;
        }
    }

    private InputControll cyclicLeftRight;

    /// <summary>
    /// Gets the cyclic left/right controll declared by the level owner (if exists).
    /// </summary>
    protected InputControll CyclicLeftRightControll
    {
        get
        {
            if (cyclicLeftRight == null)
            {
                controlls.TryGetValue("CyclicLeftRight", out cyclicLeftRight);
            }
            return cyclicLeftRight;
        }
    }
    
    /// <summary>
    /// Initialize matching
    /// </summary>
	private void Init()
	{
        // When no GameManager exists yet, the subscriptions are skipped here and left to
        // HandleInstanceInit.
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
            GameManager.Instance.VehicleLoaded += HandleVehicleLoaded;
        }
	}
    
    /// <summary>
    /// Handles making instance
    /// </summary>
    void HandleInstanceInit()
    {
        Init();
    }
    
    /// <summary>
    /// Handles loaded level
    /// </summary>
    void HandleLevelLoaded()
    {
        // IsEnabled starts false, so this handler is what first lets device steering and throttle
        // through.
        IsEnabled = true;
    }
    
    /// <summary>
    /// Handles loaded vehicle
    /// </summary>
    void HandleVehicleLoaded()
    {
        // Reads whichever vehicle settings the settings manager reports as current at the moment
        // the vehicle-loaded event fires.
        ApplySteeringSettings(ParkingGame.VehicleSettings.VehicleSettingsManager.Instance.CurrentVehicleSettings.SteeringSettings);
    }
    
    /// <summary>
    /// Adjust current vehicle steering restrictions and settings
    /// </summary>
    /// <param name="settings"></param>
    void ApplySteeringSettings(ParkingGame.VehicleSettings.VehicleSteeringSettings settings)
    {
        // A zero deviation is replaced by 0.5, so settings that leave it unset still produce a
        // range around the vehicle's sensitivity instead of a single point.
        if (settings.SteerTimeDeviation == 0)
            settings.SteerTimeDeviation = 0.5f;

        // With no vehicle loaded, the static range keeps its previous values: either the defaults
        // 0.35 and 1.25 or those set for the last vehicle.
        if (GameManager.Instance.Vehicle != null)
        {
            // Example with vehicle sensitivity 0.8 and deviation 0.5: other vehicles get min 0.4
            // and max 1.2, while boats get the factors swapped, giving min 1.2 and max 0.4.
            if (GameManager.Instance.Vehicle is Boat)
            {
                PlayerInput.minSteerSensitivity = GameManager.Instance.Vehicle.SteeringSensitivity * (1 + settings.SteerTimeDeviation);
                PlayerInput.maxSteerSensitivity = GameManager.Instance.Vehicle.SteeringSensitivity * (1 - settings.SteerTimeDeviation);
            }
            else
            {
                PlayerInput.minSteerSensitivity = GameManager.Instance.Vehicle.SteeringSensitivity * (1 - settings.SteerTimeDeviation);
                PlayerInput.maxSteerSensitivity = GameManager.Instance.Vehicle.SteeringSensitivity * (1 + settings.SteerTimeDeviation);
            }
        }

        ManualReverse = settings.ManualReverse;
		OnInputSettingsLoaded();
    }
    
    /// <summary>
    /// Enables input once the timeout has passed
    /// </summary>
    IEnumerator DisableInputAtStart()
    {
        // Waits one frame per loop and subtracts Time.deltaTime. With a timeout of 0.25 seconds at
        // 60 frames per second (about 0.0167 s per frame), the loop ends after about 15 frames.
        float timer = inputTimeout;
        while (timer > 0)
        {
            yield return null;
            timer -= Time.deltaTime;
        }

        IsEnabled = true;
    }

    /// <summary>
    /// Seconds that DisableInputAtStart waits before setting IsEnabled.
    /// </summary>
    public float inputTimeout = 0.25f;
    
    public void GearUp()
    {
		OnActionInputRegistered(InputActions.GearUp);
    }
    
    public void GearDown()
    {
		OnActionInputRegistered(InputActions.GearDown);
    }

    public void RegisterControll(InputControll controll)
    {
        // The indexer assignment replaces any control already registered under the same name
        // instead of throwing. The cached fields are then cleared so the next read picks up the
        // new entry.
        controlls[controll.name] = controll;
        ResetDefinedControls();
    }


    void ResetDefinedControls()
    {
        // Every cache is cleared, not only the one matching the new name, so each getter fetches
        // from the dictionary again on its next use.
        throttle = null;
        steer = null;
        brakes = null;
        handBrake = null;
        cyclicUpDown = null;
        cyclicLeftRight = null;
        tailRotor = null;
    }

    delegate float InputMethod();

    /// <summary>
    /// Retrieve steer input from device
    /// </summary>
    /// <returns></returns>
    float GetDeviceSteerInput()
    {
        // Without a registered steer control this returns 0, which keeps steering centred.
        if (SteerControll != null)
        {
            return SteerControll.Value;
        }
        return 0;
    }

    /// <summary>
    /// Retrieve throttle input from device 
    /// </summary>
    /// <returns></returns>
    float GetDeviceThrottleInput()
    {
        if (ThrottleControll != null)
        {
            return ThrottleControll.Value;
        }
        return 0;
    }

    /// <summary>
    /// Retrieve brakes input from device
    /// </summary>
    /// <returns></returns>
    float GetDeviceBrakesInput()
    {
        if (BrakesControll != null)
        {
            return BrakesControll.Value;
        }
        // A missing brakes control reports 0, no braking, unlike the 1 that Brakes returns while
        // input is disabled.
        return 0;
    }
    
    /// <summary>
    /// Retrieve handbraje input from device
    /// </summary>
    /// <returns></returns>
    float GetDeviceHandBrakeInput()
    {
        if (HandBrakeControll != null)
        {
            return HandBrakeControll.Value;
        }
        // As with brakes, a missing handbrake control reads as 0, not the 1 used while input is
        // disabled.
        return 0;
    }

    /// <summary>
    /// Retrieve cyclic horizontal input from device
    /// </summary>
    /// <returns></returns>
    float GetDeviceCyclicLeftRightInput()
    {
        if (CyclicLeftRightControll != null)
        {
            return CyclicLeftRightControll.Value;
        }

        // A missing helicopter control reads as 0 in this method and in the two that follow.
        return 0;
    }
    
    /// <summary>
    /// Retrieve tail rotor input from device
    /// </summary>
    /// <returns></returns>
    float GetDeviceTailRotorInput()
    {
        if (TailRotorControll != null)
        {
            return TailRotorControll.Value;
        }

        return 0;
    }

    /// <summary>
    /// Retrieve cyclic vertical input from device
    /// </summary>
    /// <returns></returns>
    float GetDeviceCyclicUpDownInput()
    {
        if (CyclicUpDownControll != null)
        {
            return CyclicUpDownControll.Value;
        }

        return 0;
    }
}
