/*
 * Drives a parking-spot waypoint. While it is the active waypoint and the vehicle is inside its
 * trigger, Update scores how close the cab and any trailers sit to their outlines. Once the
 * vehicle is nearly stopped with enough precision, Update starts the ICheckpointExtension on the
 * same object and raises the bus indicator events. Trigger enter and exit count vehicle colliders
 * to track the finish zone, and a floating label shows STOP or TURN AROUND. GetTruckPlacement
 * finds the outline objects lazily and must run before the frame colour or SetActive do anything.
 * Parameter and rewind hooks keep the extension's event subscriptions in step with isRegistered.
 */
using ParkingGame.CameraAnimation;
using ParkingGame.Cameras;
using ParkingGame.Common;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Vehicles;
using ParkingGame.Waypoints;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Vehicles;

/// <summary>
/// The lookups below expect a VehicleVisualPlacement, an ICheckpointExtension and a BoxCollider on
/// this object, plus a FrameVisual and an iTween among its children.
/// </summary>
public class ExtendableCheckpoint : Waypoint, IParkingPoint
{
    /// <summary>
    /// The parameter load and save methods fetch this again, so they work even if Start has not run
    /// yet.
    /// </summary>
    private ICheckpointExtension myExtension;
    public bool calculateTrailer;
    /// <summary>
    /// Mirrors whether this checkpoint is subscribed to the extension's events. The state recorder
    /// saves and restores it during rewind, and ResetOnRewind resubscribes from it.
    /// </summary>
    public bool isRegistered;
    public bool writeText = true;
    /// <summary>
    /// Minimum ParkingPrecision, from 0 to 1, needed before the extension starts; loaded parameters
    /// overwrite it.
    /// </summary>
    public float requiredPrecision = 0.7f;
    public bool drawBottom;
    public GameObject timerObj;
    public Vector3 textOffset;
    private readonly string goText = "GO!";
    private readonly string stopText = "STOP!";
    public float CounterTimeDeactivation;
    private GameObject timerObjectInstance;
    /// <summary>
    /// Makes ShowBusIndicator and HideBusIndicator fire once per change of state instead of on
    /// every frame.
    /// </summary>
    private bool IsBusIndicator;
    private exSpriteFont timer;
    /// <summary>
    /// Number of vehicle-layer colliders now inside the trigger. A vehicle with several colliders,
    /// for example cab and trailer, leaves the zone only when the last one exits.
    /// </summary>
    private int collidersCount;
    private GameObject truckPlacement;
    private GameObject[] trailerPlacement;
    private GameObject vehiclePlacement;
    private FrameVisual outlineFrame;
    private GameObject arrow;
    private CheckPointCounter counter;

    /// <summary>
    /// Results of the last precision calculation; Update also reads alignment to choose between
    /// STOP and TURN AROUND.
    /// </summary>
    private float[] distances;
    private float distance;
    private float distanceMultiplier;
    private float[] angles;
    private float alignment;
    private float angleMultiplier;
    /// <summary>
    /// Summed distance, in world units, at which the distance score reaches 0.
    /// </summary>
    private float maxRewardedDistance = 20f;
    /// <summary>
    /// Summed angle, in degrees, at which the angle score falls to 0.05; from 21 degrees up it
    /// clamps to 0.
    /// </summary>
    public float maxApproachAngle = 20f;
    public bool includeAngleInCalculation;

    #region Propriety & fields
    public bool IsInFinishZone { get; private set; }
    
    public bool IsInFinishZoneStopped { get; private set; }

    public float RequiredPrecision { get { return requiredPrecision; } }
    public float ParkingPrecision { get; private set; }

    public event Action<ExtendableCheckpoint> ParkingStarted;

    public event Action<ExtendableCheckpoint> ShowBusIndicator;

    public event Action<ExtendableCheckpoint> HideBusIndicator;
    #endregion

    #region MonoBehaviour functions
    /// <summary>
    /// If the vehicle already exists the label is built right away; otherwise setup waits for
    /// LevelLoaded, which also caches the outline objects first.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        myExtension = GetComponent<ICheckpointExtension>();

        if (GameManager.Instance.Vehicle != null)
        {
            InitTextObject();
        }
        else
        {
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        }

         // Takes the scene-wide counter that Update and OnTriggerExit write to.
         if (counter == null && CheckPointCounter.instance != null)
        {
            counter = CheckPointCounter.instance;
        }
    }

 

    void OnDisable()
    {
        if (timer != null)
        {
            timer.text = string.Empty;
        }
    }

    /// <summary>
    /// Unsubscribes first so it runs only once. GetTruckPlacement must come before the colour call,
    /// because it caches the outline frame that SetVehiclePlacementFrameColor needs; the frame then
    /// fades to invisible.
    /// </summary>
    void HandleLevelLoaded()
    {
        GameManager.Instance.LevelLoaded -= HandleLevelLoaded;

        GetTruckPlacement();
        SetVehiclePlacementFrameColor(0f);
        InitTextObject();
    }

    /// <summary>
    /// Builds the floating label: the instance's first child must hold the sprite font, and a
    /// TranslatePosition follower keeps it over this transform in both cameras.
    /// </summary>
    void InitTextObject()
    {
        if (timerObj != null)
        {
            timerObjectInstance = Instantiate(timerObj);

            // Fallback depth used when no waypoint visual exists; otherwise the visual's length
            // sets how far ahead the label sits.
            float waypointSize = 5f;
            if (waypointVisualInstance != null)
            {
                waypointSize = waypointVisualInstance.Size.z;
            }

            timer = timerObjectInstance.transform.GetChild(0).GetComponent<exSpriteFont>();
            if (timer != null)
            {
                timer.text = string.Empty;
            }
            var follower = timerObjectInstance.AddComponent<TranslatePosition>();
            follower.guiCam = Camera.main;
            follower.worldCam = CameraSettingsManager.Instance.CarCamera.camera;
            follower.worldTarget = transform;
            // Computed once from this transform's current axes. With a size of 5 and a zero
            // textOffset, the label sits 6 units ahead and 3 units up in the cab camera.
            follower.targetOffsetCabCam = waypointSize * 1.2f * follower.worldTarget.forward + follower.worldTarget.up * 3f + textOffset;
            follower.targetOffsetOutsideCam = follower.worldTarget.up * 4f + textOffset;
            follower.scaleWithDistance = true;
            follower.guiCamDepthOffset = 32f;
        }
    }
    /// <summary>
    /// Disabling the component stops Update while the extension runs. Calling the base
    /// VisitWaypoint skips this class's override, so ParkingStarted is not raised again.
    /// </summary>
    void HandleExtensionStarted()
    {
        enabled = false;
        base.VisitWaypoint();
    }

    /// <summary>
    /// Fades the frame out and clears the flag but keeps the event subscriptions.
    /// </summary>
    void HandleExtensionEnded()
    {
        SetVehiclePlacementFrameColor(0f);
        isRegistered = false;
    }

    /// <summary>
    /// Runs only while the game is started, a vehicle exists and time is not frozen.
    /// </summary>
    void Update()
    {
        if (!GameManager.Instance.IsGameStarted || GameManager.Instance.Vehicle == null || Time.timeScale == 0f)
        {
            return;
        }


        // A checkpoint that is not the active one only clears its label.
        if (this != WaypointManager.Instance.ActiveWaypoint)
        {
            if (this.timer != null)
            {
                if (timer.text != string.Empty && writeText)
                {
                    this.timer.text = string.Empty;
                }
            }


        }

        else if (IsInFinishZone)
        {
            // Refreshes the stopped flag each frame. EndZone combines it with the ParkingPrecision
            // stored on an earlier frame, because precision is recomputed only in the last branch
            // below.
            CalculateEndZone();

            if (EndZone() && WaypointManager.Instance.ActiveWaypoint == this && enabled)
            {
                
                // Subscribes and starts the extension once; the extension's IsRegistered keeps it
                // from being started twice.
                if (!myExtension.IsRegistered)
                {
                    myExtension.ExtensionStarted += HandleExtensionStarted;
                    myExtension.ExtensionEnded += HandleExtensionEnded;
                    myExtension.StartExtension();
                    isRegistered = true;
                    
                }

                if (!IsBusIndicator)
                {
                    OnShowBusIndicator();
                    IsBusIndicator = true;
                }
               

            }
            else if (myExtension.IsRegistered)
            {
                // Reached when speed or precision no longer passes after registering. An extension
                // that has not gone active is stopped and unsubscribed; an active one only has its
                // counter text cleared.
                if(!myExtension.IsActive)
                {
                    myExtension.ExtensionStarted -= HandleExtensionStarted;
                    myExtension.ExtensionEnded -= HandleExtensionEnded;
                    myExtension.StopExtension();
                    isRegistered = false;
                }
                else if (counter.GetText() != string.Empty)
                {
                    counter.SetText(string.Empty);
                }
            }
            else
            {
                if (this.timer != null && writeText)
                {
                    // alignment is the cab angle plus the trailer angle; with no trailer both are
                    // the cab angle, so a cab turned 50 degrees sums to 100 and shows TURN AROUND.
                    // Without includeAngleInCalculation alignment is never updated, so the label
                    // stays STOP while it is 0.
                    if (alignment < 90)
                    {
                        this.timer.text = stopText;
                    }
                    else
                    {
                        this.timer.text = "TURN AROUND!";
                    }
                }
                
                // Only this branch recomputes ParkingPrecision, so the score stays fixed while the
                // extension is registered.
                CalculateParkingPrecision();

                if (IsBusIndicator)
                {
                    OnHideBusIndicator();
                    IsBusIndicator = false;
                }
            }
        }
        else
        {
            if (this.timer != null && writeText)
            {
                this.timer.text = stopText;
            }
        }
    }
    #endregion

    #region Collision detection
    /// <summary>
    /// Only the first vehicle collider to enter re-enables the component and tries to visit; later
    /// ones just add to the count.
    /// </summary>
    public override void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer == this.vehicleLayer)
        {
            if (collidersCount == 0)
            {
                enabled = true;
                VisitWaypoint();
            }

            collidersCount++;
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.layer == vehicleLayer)
        {
            collidersCount--;
            // Clamped because reset and rewind zero the count while colliders may still be inside,
            // so their later exits would push it below zero.
            if (collidersCount < 0)
            {
                collidersCount = 0;
            }

            if (collidersCount == 0)
            {
                IsInFinishZone = false;
            }
            // Clears the label only if it shows GO!, leaving STOP or TURN AROUND in place.
            if (timer != null && timer.text == goText && writeText)
            {
                timer.text = string.Empty;
            }

            // The counter font is hidden unless the counter shows GO!.
            if (counter.GetText() != goText)
            {
                counter.SetFontActive(false);
            }

            // Once the checkpoint is visited, leaving the zone fades the placement frame out.
            if (IsVisited)
            {
                SetVehiclePlacementFrameColor(0f);
            }
        }
    }
    #endregion

    #region MonoBehaviour event functions
    /// <summary>
    /// Destroys the separately instantiated label, which is not a child of this object, then drops
    /// all event subscriptions.
    /// </summary>
    protected override void OnDestroy()
    {
        timer = null;
        if (timerObjectInstance != null)
        {
            Destroy(timerObjectInstance);
        }

        base.OnDestroy();

        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
        }

        if (myExtension != null)
        {
            myExtension.ExtensionStarted -= HandleExtensionStarted;
            myExtension.ExtensionEnded -= HandleExtensionEnded;
        }
    }

    /// <summary>
    /// Stops the extension and unsubscribes before rewind playback; ResetOnRewind resubscribes
    /// afterwards if the restored isRegistered is true.
    /// </summary>
    public void StartRewind()
    {
        if (myExtension != null)
        {
            myExtension.ExtensionStarted -= HandleExtensionStarted;
            myExtension.ExtensionEnded -= HandleExtensionEnded;
            myExtension.StopExtension();
        }
        isRegistered = false;
    }

    #endregion

    #region Data storing

    /// <summary>
    /// requiredPrecision is read unconditionally, while textOffset (a three-element float array)
    /// and calculateTrailer are optional. The same dictionary is then passed to the extension.
    /// </summary>
    protected override void ElementParametersLoaded()
    {
        base.ElementParametersLoaded();

        if (this.elementParameters != null)
        {
            this.requiredPrecision = (float)this.elementParameters["requiredPrecision"];

            object tempObj;
            if (this.elementParameters.TryGetValue("textOffset", out tempObj))
            {
                textOffset.x = ((float[])tempObj)[0];
                textOffset.y = ((float[])tempObj)[1];
                textOffset.z = ((float[])tempObj)[2];
            }

            if (this.elementParameters.TryGetValue("calculateTrailer", out tempObj))
            {
                this.calculateTrailer = (bool)tempObj;
            }

            myExtension = GetComponent<ICheckpointExtension>();
            myExtension.ElementParametersLoaded(this.elementParameters);
        }
    }

    /// <summary>
    /// Writes the same keys that ElementParametersLoaded reads, creating the dictionary if needed,
    /// then lets the extension add its own.
    /// </summary>
    protected override void ElementParametersSaving()
    {
        base.ElementParametersSaving();
        if (this.elementParameters == null)
        {
            this.elementParameters = new Dictionary<object, object>();
        }
        this.elementParameters["requiredPrecision"] = this.requiredPrecision;
        this.elementParameters["textOffset"] = new float[] { textOffset.x, textOffset.y, textOffset.z };
        this.elementParameters["calculateTrailer"] = this.calculateTrailer;

        myExtension = GetComponent<ICheckpointExtension>();
        myExtension.ElementParametersSaving(this.elementParameters);
    }
    #endregion

    /// <summary>
    /// Returns to the initial state: cleared label, faded frame, zero collider count, component
    /// enabled. Handlers are removed only when isRegistered says they were added, and the extension
    /// is reset too.
    /// </summary>
    public override void ResetObjectState()
    {
        base.ResetObjectState();
        if (timer != null)
        {
            timer.text = string.Empty;
        }

        SetVehiclePlacementFrameColor(0f);
        collidersCount = 0;
        IsBusIndicator = false;
        enabled = true;
        IsInFinishZone = false;
        if (isRegistered)
        {
            myExtension.ExtensionStarted -= HandleExtensionStarted;
            myExtension.ExtensionEnded -= HandleExtensionEnded;
        }
        isRegistered = false;
        myExtension.ResetObjectState();
    }

    /// <summary>
    /// Does nothing until GetTruckPlacement has cached vehiclePlacement. Visibility 0 disables the
    /// checkpoint and hides its visuals. Any other value shows them, turning the ground visual on
    /// only when drawBottom is set.
    /// </summary>
    public override void SetActive(float visibility)
    {
        if (vehiclePlacement)
        {
            if (visibility == 0)
            {
                enabled = false;
                if (waypointVisualInstance)
                {
                    waypointVisualInstance.Enabled = false;
                }

                truckPlacement.SetActive(false);

                SetVehiclePlacementFrameColor(0f);
            }
            else
            {
                if (waypointVisualInstance)
                {
                    if (!waypointVisualInstance.Enabled && drawBottom)
                    {
                        waypointVisualInstance.Enabled = true;
                    }
                    waypointVisualInstance.Visibility = visibility;
                }

                truckPlacement.SetActive(true);
                SetVehiclePlacementFrameColor(1f);

                enabled = true;
            }
        }
    }

    /// <summary>
    /// A visibility of exactly 1 on the active waypoint fades the frame to translucent green and
    /// shows the arrow. Every other case fades toward the default colour with its alpha scaled by
    /// visibility, so 0 makes the frame invisible, and hides the arrow.
    /// </summary>
    void SetVehiclePlacementFrameColor(float visibility)
    {
        if (outlineFrame == null)
        {
            return;
        }

        if (visibility == 1f && WaypointManager.Instance.ActiveWaypoint == this)
        {
            StartCoroutine(ColorChangeCourutine(new Color(0f, 1f, 0f, 0.75f), 0.5f));
            if (arrow != null)
            {
                arrow.SetActive(true);
            }
        }
        else
        {
            Color color = outlineFrame.DefaultColor;
            color.a *= visibility;
            StartCoroutine(ColorChangeCourutine(color, 0.5f));
            if (arrow != null)
            {
                arrow.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses real time, so the fade still runs while timeScale is 0. Lerp clamps its factor, so the
    /// last pass, after elapsed time has reached animationTime, lands exactly on the target colour
    /// and alpha.
    /// </summary>
    IEnumerator ColorChangeCourutine(Color targetColor, float animationTime)
    {
        float startTime = Time.realtimeSinceStartup;
        float elapsedTime = 0f;
        Color startColor = outlineFrame.Color;
        while (elapsedTime < animationTime)
        {
            elapsedTime = Time.realtimeSinceStartup - startTime;

            outlineFrame.Color = Color.Lerp(startColor, targetColor, elapsedTime / animationTime);

            outlineFrame.visibility = Mathf.Lerp(startColor.a, targetColor.a, elapsedTime / animationTime);
            yield return null;
        }
    }

    /// <summary>
    /// Entering the zone counts only for the active waypoint that is not yet visited. It marks the
    /// finish zone and raises ParkingStarted but does not set IsVisited itself.
    /// </summary>
    public override void VisitWaypoint()
    {
        Debug.Log("VISIT WAYPOINT " + IsVisited);

        if (!IsVisited && this == WaypointManager.Instance.ActiveWaypoint)
        {
            IsInFinishZone = true;
            OnParkingStarted();
        }
    }

    /// <summary>
    /// Only in play mode: sizes the loaded visual and this object's BoxCollider to the vehicle's
    /// cab bounds or, with calculateTrailer, its full bounds.
    /// </summary>
    protected override void SetupVisual()
    {
        if (Application.isPlaying)
        {
            var loadedObject = Resources.Load(waypointVisualPath) as GameObject;
            GameObject instance = Instantiate(loadedObject);

            waypointVisualInstance = instance.GetComponent<WaypointVisual>();

            BoxCollider boxCollider = (BoxCollider)GetComponent<Collider>();

            Vector3 size;

            if (calculateTrailer)
            {
                size = GameManager.Instance.VehicleSize.totalBounds.size;
            }
            else
            {
                size = GameManager.Instance.VehicleSize.cabBounds.size;
            }

            waypointVisualInstance.Size = size;
            // BoxCollider size is in local units, so x and z are divided by the scale. A bounds
            // length of 10 with localScale.z of 2 gives 5, which is 10 in world space. Height
            // keeps the collider's own value.
            size.y = boxCollider.size.y;
            size.x = size.x / transform.localScale.x;
            size.z = size.z / transform.localScale.z;
            boxCollider.size = size;

            waypointVisualInstance.Position = transform.position;
            if (!calculateTrailer)
            {
                // Moves a cab-only visual forward by half the full length minus the scaled cab
                // length; a 16-long vehicle with a 4-long cab at scale 1 moves 4 units. The visual
                // has no parent yet, so its local position is its world position.
                waypointVisualInstance.transform.localPosition += transform.forward * (GameManager.Instance.VehicleSize.totalBounds.size.z/2 - size.z);
            }
            waypointVisualInstance.transform.localRotation = transform.localRotation;
            waypointVisualInstance.Enabled = false;
            // Parented last, so the world position set above is kept.
            waypointVisualInstance.transform.parent = transform;
        }
    }

    void CalculateEndZone()
    {
        // Maximum speed required is 0.22 m/s.
        this.IsInFinishZoneStopped = GameManager.Instance.Vehicle.Velocity < 0.22f;
    }

    void CalculateParkingPrecision()
    {
        ParkingPrecision = CalculatePrecisionMultiplier();
    }

    /// <summary>
    /// True only when, on the same frame, the vehicle is nearly stopped and the last computed
    /// precision meets requiredPrecision.
    /// </summary>
    bool EndZone()
    {
        return IsInFinishZoneStopped && ParkingPrecision >= requiredPrecision;
    }

    /// <summary>
    /// Distance score is clamp01((20 - summed distance) / 20), so a sum of 5 gives 0.75. With
    /// angles included the result is distance score times (1 + angle score) / 2. Summed angles of
    /// 10 give an angle score of 0.55, so the result is 0.75 * 1.55 / 2 ≈ 0.58. The angle score
    /// reaches 1 only at 1 degree or less, so angles can only lower the result.
    /// </summary>
    public float CalculatePrecisionMultiplier()
    {
        distances = CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
        distance = distances.Sum();
        distanceMultiplier = Mathf.Clamp01((maxRewardedDistance - distance) / maxRewardedDistance);

        if (!includeAngleInCalculation)
        {
            return distanceMultiplier;
        }

        angles = CalculateAngles(GetTruckPlacement(), GetTrailerPlacement());
        alignment = angles.Sum();
        angleMultiplier = Mathf.Clamp01((maxApproachAngle - alignment) / maxApproachAngle + 0.05f);
        return (distanceMultiplier + angleMultiplier * distanceMultiplier) / 2;
    }

    /// <summary>
    /// Returns the cab's angle to its outline and the mean trailer angle. Without trailer
    /// calculation, the trailer entry repeats the cab angle, so the sum counts the cab twice.
    /// </summary>
    private float[] CalculateAngles(GameObject truckPlacement, GameObject[] trailerPlacement)
    {
        float cab = 0;
        float trailer = 0f;

        if (GameManager.Instance.Vehicle != null)
        {
            cab = Vector3.Angle(GameManager.Instance.Vehicle.transform.forward, truckPlacement.transform.forward);
        }

        if (GameManager.Instance.Trailers != null && calculateTrailer)
        {
            float sum = 0f;
            for (int i = 0; i < GameManager.Instance.Trailers.Length; ++i)
            {
                // Pairs each trailer with the outline at the same index, so there must be at least
                // as many trailer outlines as trailers.
                sum += Vector3.Angle(GameManager.Instance.Trailers[i].transform.forward, trailerPlacement[i].transform.forward);
            }
            trailer = sum / GameManager.Instance.Trailers.Length;
        }
        else
        {
            trailer = cab;
        }

        return new float[] { cab, trailer };
    }

    public float[] CalculateDistances()
    {
        return CalculateDistances(GetTruckPlacement(), GetTrailerPlacement());
    }
    /// <summary>
    /// Caches the trailer outlines from VehicleVisualPlacement on first use.
    /// </summary>
    private GameObject[] GetTrailerPlacement()
    {
        if (trailerPlacement == null)
        {
            trailerPlacement = transform.GetComponent<VehicleVisualPlacement>().trailerOutlines;
        }
        return trailerPlacement;
    }
    /// <summary>
    /// Caches the cab outline and, on first use, the vehicle placement, the outline frame and the
    /// arrow (the object holding the first child iTween). SetVehiclePlacementFrameColor and
    /// SetActive do nothing until this has run.
    /// </summary>
    private GameObject GetTruckPlacement()
    {
        if (truckPlacement == null)
        {
            truckPlacement = transform.GetComponent<VehicleVisualPlacement>().cabOutline;
        }
        if (vehiclePlacement == null)
        {
            vehiclePlacement = transform.GetComponent<VehicleVisualPlacement>().vehiclePlacement;
            outlineFrame = transform.GetComponentInChildren<FrameVisual>();
            arrow = GetComponentInChildren<iTween>().gameObject;
        }
        return truckPlacement;
    }

    /// <summary>
    /// Heights are zeroed on both points, so only horizontal offset counts toward the score.
    /// </summary>
    private float[] CalculateDistances(GameObject truckPlacement, GameObject[] trailerPlacement)
    {
        float cab = 0;
        float trailer = 0f;

        Vector3 truckPosition = GameManager.Instance.Vehicle.transform.position;
        truckPosition.y = 0;
        Vector3 truckPlacementPos = truckPlacement.transform.position;
        truckPlacementPos.y = 0;

        if (GameManager.Instance.Vehicle != null)
        {
            cab = Vector3.Distance(truckPosition, truckPlacementPos);
        }

        if (GameManager.Instance.Trailers != null && calculateTrailer)
        {
            float sum = 0f;
            for (int i = 0; i < GameManager.Instance.Trailers.Length; ++i)
            {
                Vector3 trailerPosition = GameManager.Instance.Trailers[i].transform.position;
                Vector3 neededTrailerPlacementPos = trailerPlacement[i].transform.position;
                trailerPosition.y = 0;
                neededTrailerPlacementPos.y = 0;
                sum += Vector3.Distance(trailerPosition, neededTrailerPlacementPos);
            }
            trailer = sum / GameManager.Instance.Trailers.Length;
        }
        else
        {
            // Without trailer calculation, the trailer entry copies the cab distance when a
            // trailer exists, which doubles the sum; without a trailer it stays 0. A 3-unit cab
            // offset therefore sums to 6 or 3.
            if (GameManager.Instance.Trailer != null)
            {
                trailer = cab;
            }
        }

        return new float[] { cab, trailer };
    }


    #region Old functions
    /// <summary>
    /// Moves the current steering setup's gear stick out of state 0, or re-raises its event if it
    /// is already in another state.
    /// </summary>
    public static void RefreshCarGearStick()
    {
        GearStick gearStick = SteeringOptionsManager.Instance.CurrentSteeringSetupObject.GetComponentInChildren<GearStick>();
        if (gearStick.State == 0)
        {
            gearStick.IncreaseState();
        }
        else
        {
            gearStick.CallEvent();
        }
    }

    /// <summary>
    /// Shows or hides the gearbox and button steering controls when a steering options manager
    /// exists.
    /// </summary>
    public static void TurnHUDDisplay(bool val)
    {
        if (SteeringOptionsManager.Instance != null)
        {
            SteeringOptionsManager.Instance.ChangeGearBoxVisibility(val);
            SteeringOptionsManager.Instance.ChangeButtonSteers(val);
        }
    }
    #endregion

    /// <summary>
    /// Called after rewind playback when the checkpoint is not visited. It resubscribes to the
    /// extension if the restored isRegistered is true and forgets colliders counted before the
    /// rewind.
    /// </summary>
    public void ResetOnRewind()
    {
        if (isRegistered)
        {
            myExtension.ExtensionStarted += HandleExtensionStarted;
            myExtension.ExtensionEnded += HandleExtensionEnded;
        }

        collidersCount = 0;
    }

    /// <summary>
    /// Each raiser checks for subscribers before invoking.
    /// </summary>
    private void OnParkingStarted()
    {
        if (ParkingStarted != null)
        {
            ParkingStarted(this);
        }
    }

    private void OnShowBusIndicator()
    {
        if (ShowBusIndicator != null)
        {
            ShowBusIndicator(this);
        }
    }

    private void OnHideBusIndicator()
    {
        if (HideBusIndicator != null)
        {
            HideBusIndicator(this);
        }
    }
}
