/*
 * Builds the tow level's game scene in code and registers, by resource path, the prefabs that
 * scene loads. Program calls RegisterPrefabs before registering Build as the game scene's builder,
 * so "Hud/Timer" and "TowObjects/Car" are registered by the time the checkpoints ask for them.
 * Build creates the GameManager, the HUD, the truck rig, two checkpoints and the end zone. Program
 * then drives the cab to each position's z in turn and taps the tow button at the first two.
 */
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Vehicles;
using ParkingGame.Waypoints;
using UnityEngine;
using Vehicles;
using Source = TowTruckCheckpointExtension.TowObjectSource;

/// <summary>
/// The tow level's game scene as a scene file would hold it, and the prefabs it loads as
/// placeholder assets. The route runs along +z: pickup, drop-off, end zone.
/// </summary>
public static class TowLevelScene
{
    public static readonly Vector3 PickupPosition = new Vector3(0, 0, 20);
    public static readonly Vector3 DropOffPosition = new Vector3(0, 0, 50);
    public static readonly Vector3 EndZonePosition = new Vector3(0, 0, 80);

    /// <summary>
    /// Creates a fresh GameObject, optionally parents it, and returns the added component; callers
    /// reach the object itself through its gameObject or transform.
    /// </summary>
    static T Add<T>(string name, Transform parent = null) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new object's identity local pose, so it sits at its parent's
            // origin instead of keeping its world pose.
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    /// <summary>The car to tow, the checkpoint's timer label and the waypoint's ground mark.</summary>
    public static void RegisterPrefabs()
    {
        var car = new GameObject("Car");
        // An inactive template: its components' Awake and Start do not run on the asset itself.
        car.SetActive(false);
        var towObject = car.AddComponent<TowObject>();
        car.AddComponent<Rigidbody>();
        car.AddComponent<SpringJoint>();
        towObject.staticColliders = Add<BoxCollider>("Static", car.transform).gameObject;
        // The static collider spans 2 by 1 by 4, so the car is 4 long and its front is at local z
        // = 2.
        towObject.staticColliders.GetComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        towObject.slidingColliders = Add<BoxCollider>("Sliding", car.transform).gameObject;
        // Puts the car's anchor at the front edge, half a unit up.
        Add<AnchorPoint>("Anchor", car.transform).transform.localPosition = new Vector3(0, 0.5f, 2);
        Add<BoxCollider>("SlideDown", car.transform).gameObject.AddComponent<TowObjectSlideDown>();
        var wheels = Add<TowObjectWheels>("Wheels", car.transform);
        var colliders = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            colliders[i] = Add<WheelCollider>("Wheel" + i, wheels.transform);
            // Even i is the left side (x = -1) and i below 2 the front (z = 1.3): i = 0 gives (-1,
            // 0.3, 1.3), i = 3 gives (1, 0.3, -1.3). This is why indices 0 and 1 are the front
            // wheels below.
            colliders[i].transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0.3f, i < 2 ? 1.3f : -1.3f);
            new GameObject("Mesh").transform.SetParent(colliders[i].transform, false);
        }
        wheels.frontWheels = new[] { colliders[0], colliders[1] };
        wheels.backWheels = new[] { colliders[2], colliders[3] };
        wheels.allWheels = colliders;
        // This path must match towObjectResourcePath in BuildCheckpoint.
        Engine.RegisterAsset("TowObjects/Car", car);

        var timer = new GameObject("Timer");
        Add<exSpriteFont>("Text", timer.transform);
        Engine.RegisterAsset("Hud/Timer", timer);
        Engine.RegisterAsset("Waypoints/WaypointVisual", Add<WaypointVisual>("WaypointVisual").gameObject);
    }

    /// <summary>Builds the game scene's objects; the GameManager loads the level on its start.</summary>
    public static void Build()
    {
        Add<GameManager>("GameManager");
        Add<GameStateRecorder>("GameStateRecorder");
        BuildHud();
        BuildRig();
        BuildCheckpoint("Pickup", PickupPosition, Source.LotusExige);
        BuildCheckpoint("DropOff", DropOffPosition, Source.None);
        BuildEndZone();
    }

    /// <summary>The menus, the cameras and the HUD: message line, tow button, steering setup.</summary>
    public static void BuildHud()
    {
        Add<MenuManager>("Menus");

        var guiCamera = Add<Camera>("GuiCamera");
        guiCamera.tag = "MainCamera";
        guiCamera.orthographic = true;
        var carCamera = Add<Camera>("CarCamera").gameObject.AddComponent<CarCamera>();
        Add<CameraSettingsManager>("Cameras").CarCamera = carCamera;
        Add<DragObserver>("DragObserver").Cam = guiCamera;
        Add<exSpriteFont>("CheckPointCounter").gameObject.AddComponent<CheckPointCounter>();
        Add<TowGUIButton>("TowButton");
        var steeringSetup = new GameObject("ButtonsSetup");
        Add<GearStick>("GearStick", steeringSetup.transform);
        // Program finds Throttle and Brakes by these exact names; renaming one makes its lookup
        // return null.
        foreach (string control in new[] { "Throttle", "Brakes", "Steer" })
        {
            Add<InputControll>(control, steeringSetup.transform);
        }
        Add<SteeringOptionsManager>("SteeringOptions").steeringSetups = new[] { steeringSetup };
    }

    /// <summary>The tow truck: the cab and the flatbed with its anchor, wheel slots and load
    /// collider.</summary>
    public static void BuildRig()
    {
        var rig = new GameObject("TowTruck").transform;
        rig.gameObject.AddComponent<TrailerController>();
        var cab = Add<Vehicle>("Cab", rig);
        cab.gameObject.AddComponent<Rigidbody>();
        // The joint anchor sits at the back edge of the 4-long cab.
        cab.gameObject.AddComponent<CharacterJoint>().anchor = new Vector3(0, 0.5f, -2);
        cab.gameObject.AddComponent<TouchScreenCarController>();
        Add<MeshRenderer>("CabMesh", cab.transform).transform.localScale = new Vector3(2, 1.5f, 4);
        var cabCollider = Add<BoxCollider>("CabCollider", cab.transform);
        cabCollider.size = new Vector3(2, 1.5f, 4);
        cabCollider.gameObject.layer = LayerMask.NameToLayer("Vehicle");

        var trailer = Add<Trailer>("Flatbed", rig);
        // The flatbed starts 4 behind the cab; Program's frame step moves it by the cab's step
        // while it is active, so this gap holds.
        trailer.transform.localPosition = new Vector3(0, 0, -4);
        trailer.gameObject.AddComponent<Rigidbody>();
        var bed = new GameObject("Bed").transform;
        bed.SetParent(new GameObject("Body").transform, false);
        bed.parent.SetParent(trailer.transform, false);
        new GameObject("Surface").transform.SetParent(bed, false);
        // The bed's Surface, at height 0.8, lines up with the flatbed anchor and wheel slots.
        bed.GetChild(0).localPosition = new Vector3(0, 0.8f, 0);
        Add<MeshRenderer>("FlatbedMesh", trailer.transform).transform.localScale = new Vector3(2, 1, 5);
        var anchor = Add<AnchorPoint>("Anchor", trailer.transform);
        // The anchor is near the front of the 5-long flatbed (half-length 2.5).
        anchor.transform.localPosition = new Vector3(0, 0.8f, 2);
        anchor.gameObject.AddComponent<Rigidbody>();
        Add<BoxCollider>("LoadCollider", trailer.transform).enabled = false;
        for (int i = 0; i < 4; i++)
        {
            var wheel = Add<Wheel>("Wheel" + i, trailer.transform);
            // Four slots on the bed at x = ±1 and z = ±1, laid out with the same parity rule as
            // the car's wheels.
            wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0.8f, i < 2 ? 1 : -1);
            new GameObject("Slot").transform.SetParent(wheel.transform, false);
        }
    }

    /// <summary>A parking checkpoint facing +z with its outline, frame and arrow, and a tow step
    /// spawning the car (or using the flatbed's with source None).</summary>
    public static ExtendableCheckpoint BuildCheckpoint(string name, Vector3 position, Source source)
    {
        var point = new GameObject(name);
        // Kept inactive while fields are filled, so the components' Awake on activation sees
        // towObjectToSpawn, timerObj and the outline.
        point.SetActive(false);
        point.transform.position = position;
        // Default 1 by 1 by 1 trigger; Program reports entry when the cab's position falls within
        // half a unit of the point on each axis.
        point.AddComponent<BoxCollider>().isTrigger = true;
        point.AddComponent<ExtendableCheckpoint>().timerObj = (GameObject)Resources.Load("Hud/Timer");
        var extension = point.AddComponent<TowTruckCheckpointExtension>();
        extension.towObjectToSpawn = source;
        extension.towObjectResourcePath = new[] { "TowObjects/Car" };
        var placement = point.AddComponent<VehicleVisualPlacement>();
        placement.cabOutline = new GameObject("CabOutline");
        placement.cabOutline.transform.SetParent(point.transform, false);
        // Placement and outline are the same object.
        placement.vehiclePlacement = placement.cabOutline;
        Add<FrameVisual>("Frame", point.transform);
        Add<iTween>("Arrow", point.transform);
        point.SetActive(true);
        return point.GetComponent<ExtendableCheckpoint>();
    }

    static void BuildEndZone()
    {
        var zone = new GameObject("EndZone");
        // Inactive for the same reason as the checkpoints, until the finish and markers are set.
        zone.SetActive(false);
        zone.transform.position = EndZonePosition;
        var trigger = zone.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // Centred on z = 80, the box spans z 74 to 86, so the cab stopped at 80 is inside.
        trigger.size = new Vector3(4, 3, 12);
        zone.AddComponent<PreciseParkingFinish>().requireAllPartsInEndZone = false;
        var truckMarker = new GameObject("TruckPlacement") { tag = "TruckPlacement" };
        truckMarker.transform.SetParent(zone.transform, false);
        var trailerMarker = new GameObject("TrailerPlacement0") { tag = "TrailerPlacement" };
        trailerMarker.transform.SetParent(zone.transform, false);
        // The trailer marker sits 4 behind the truck marker, the same gap as the flatbed in the
        // rig.
        trailerMarker.transform.localPosition = new Vector3(0, 0, -4);
        zone.SetActive(true);
    }
}
