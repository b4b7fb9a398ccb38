using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Vehicles;
using ParkingGame.Waypoints;
using UnityEngine;
using Vehicles;

/// <summary>The tow level's scene as a scene file would hold it: the manager, the HUD, the
/// cameras, the tow truck rig and the prefabs it loads; checkpoints are added by MakeCheckpoint.</summary>
public abstract class TowScene : TestScene
{
    protected GameManager manager;
    protected Vehicle cab;
    protected BoxCollider cabCollider;
    protected Trailer trailer;
    protected TrailerController trailerController;
    protected TowGUIButton towButton;
    protected CheckPointCounter counter;
    protected GearStick gearStick;
    protected CarCamera carCamera;
    protected string heardGear;

    protected TowScene()
    {
        RegisterPrefabs();
        manager = MakeGameManager();
        Make<MenuManager>("Menus");
        var gui = Make<Camera>("GuiCamera");
        gui.tag = "MainCamera";
        gui.orthographic = true;
        carCamera = Make<Camera>("CarCamera").gameObject.AddComponent<CarCamera>();
        Make<CameraSettingsManager>("Cameras").CarCamera = carCamera;
        Make<DragObserver>("Drag").Cam = gui;
        counter = Make<exSpriteFont>("Counter").gameObject.AddComponent<CheckPointCounter>();
        towButton = Make<TowGUIButton>("TowButton");
        var setup = new GameObject("Setup");
        gearStick = Make<GearStick>("Gear", setup.transform);
        Make<SteeringOptionsManager>("Steering").steeringSetups = new[] { setup };
        PlayerInput.Instance.ActionInputRegistered += (action, args) => heardGear = action.ToString();

        var rig = new GameObject("Rig").transform;
        trailerController = rig.gameObject.AddComponent<TrailerController>();
        cab = Make<Vehicle>("Cab", rig);
        cab.gameObject.AddComponent<Rigidbody>();
        cab.gameObject.AddComponent<MeshRenderer>();
        cab.gameObject.AddComponent<CharacterJoint>();
        cab.gameObject.AddComponent<TouchScreenCarController>();
        cabCollider = Make<BoxCollider>("CabCollider", cab.transform);
        cabCollider.gameObject.layer = LayerMask.NameToLayer("Vehicle");
        trailer = Make<Trailer>("Trailer", rig);
        trailer.transform.localPosition = new Vector3(0, 0, -4);
        trailer.gameObject.AddComponent<Rigidbody>();
        var bed = new GameObject("Bed").transform;
        bed.SetParent(new GameObject("Body").transform, false);
        bed.parent.SetParent(trailer.transform, false);
        new GameObject("Surface").transform.SetParent(bed, false);
        bed.GetChild(0).localPosition = new Vector3(0, 0.8f, 0);
        Make<MeshRenderer>("Mesh", trailer.transform).transform.localScale = new Vector3(2, 1, 5);
        var anchor = Make<AnchorPoint>("Anchor", trailer.transform);
        anchor.transform.localPosition = new Vector3(0, 0.8f, 2);
        anchor.gameObject.AddComponent<Rigidbody>();
        Make<BoxCollider>("LoadCollider", trailer.transform).enabled = false;
        for (int i = 0; i < 4; i++)
        {
            var wheel = Make<Wheel>("Wheel" + i, trailer.transform);
            wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0.8f, i < 2 ? 1 : -1);
            new GameObject("Slot").transform.SetParent(wheel.transform, false);
        }
    }

    /// <summary>The car to tow, the timer label and the waypoint's ground mark, as prefabs.</summary>
    static void RegisterPrefabs()
    {
        var car = new GameObject("Car");
        car.SetActive(false);
        var tow = car.AddComponent<TowObject>();
        car.AddComponent<Rigidbody>();
        car.AddComponent<SpringJoint>();
        tow.staticColliders = Make<BoxCollider>("Static", car.transform).gameObject;
        tow.slidingColliders = Make<BoxCollider>("Sliding", car.transform).gameObject;
        tow.staticColliders.GetComponent<BoxCollider>().size = new Vector3(2, 1, 4);
        Make<AnchorPoint>("Anchor", car.transform).transform.localPosition = new Vector3(0, 0.5f, 2);
        Make<BoxCollider>("SlideDown", car.transform).gameObject.AddComponent<TowObjectSlideDown>();
        var wheels = Make<TowObjectWheels>("Wheels", car.transform);
        var colliders = new WheelCollider[4];
        for (int i = 0; i < 4; i++)
        {
            colliders[i] = Make<WheelCollider>("WheelCollider" + i, wheels.transform);
            colliders[i].transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, 0.3f, i < 2 ? 1.3f : -1.3f);
            new GameObject("Mesh").transform.SetParent(colliders[i].transform, false);
        }
        wheels.frontWheels = new[] { colliders[0], colliders[1] };
        wheels.backWheels = new[] { colliders[2], colliders[3] };
        wheels.allWheels = colliders;
        Engine.RegisterAsset("TowObjects/Car", car);

        var timer = new GameObject("Timer");
        Make<exSpriteFont>("Text", timer.transform);
        Engine.RegisterAsset("Hud/Timer", timer);
        var visual = new GameObject("Visual");
        visual.AddComponent<WaypointVisual>();
        Engine.RegisterAsset("Waypoints/WaypointVisual", visual);
    }

    /// <summary>A parking checkpoint at that position, facing +z, with its outlines, frame and
    /// arrow, and a tow step spawning the car (or using the trailer's with source None).</summary>
    protected ExtendableCheckpoint MakeCheckpoint(string name, Vector3 position, TowTruckCheckpointExtension.TowObjectSource source)
    {
        var point = Make<BoxCollider>(name, null, false);
        point.isTrigger = true;
        point.transform.position = position;
        var checkpoint = point.gameObject.AddComponent<ExtendableCheckpoint>();
        checkpoint.timerObj = (GameObject)Resources.Load("Hud/Timer");
        var extension = point.gameObject.AddComponent<TowTruckCheckpointExtension>();
        extension.towObjectToSpawn = source;
        extension.towObjectResourcePath = new[] { "TowObjects/Car" };
        var placement = point.gameObject.AddComponent<VehicleVisualPlacement>();
        placement.cabOutline = new GameObject("CabOutline");
        placement.cabOutline.transform.SetParent(point.transform, false);
        placement.vehiclePlacement = placement.cabOutline;
        Make<FrameVisual>("Frame", point.transform);
        Make<iTween>("Arrow", point.transform);
        point.gameObject.SetActive(true);
        return checkpoint;
    }

    /// <summary>Puts the cab at that spot, stopped, and sends its collider into the trigger.</summary>
    protected void Park(ExtendableCheckpoint checkpoint, Vector3 offset, float yaw = 0)
    {
        cab.transform.position = checkpoint.transform.position + offset;
        cab.transform.rotation = Quaternion.Euler(0, yaw, 0);
        cab.GetComponent<Rigidbody>().velocity = Vector3.zero;
        checkpoint.gameObject.SendMessage("OnTriggerEnter", cabCollider);
    }

    protected TowObject SpawnedCar()
    {
        return Object.FindObjectsOfType<TowObject>()[0];
    }
}
