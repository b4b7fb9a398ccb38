using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Vehicles;
using UnityEngine;

/// <summary>The tow level's scene as the start builds it (example/TowLevelScene): the manager, the
/// HUD, the cameras, the tow truck rig and the prefabs it loads; checkpoints come from
/// MakeCheckpoint.</summary>
public abstract class TowScene : TestScene
{
    protected GameManager manager;
    protected Vehicle cab;
    protected Collider cabCollider;
    protected Trailer trailer;
    protected TrailerController trailerController;
    protected TowGUIButton towButton;
    protected CheckPointCounter counter;
    protected GearStick gearStick;
    protected CarCamera carCamera;
    protected string heardGear;

    protected TowScene()
    {
        TowLevelScene.RegisterPrefabs();
        manager = MakeGameManager();
        TowLevelScene.BuildHud();
        TowLevelScene.BuildRig();
        cab = Object.FindObjectOfType<Vehicle>();
        cabCollider = cab.GetComponentInChildren<Collider>();
        trailer = Object.FindObjectOfType<Trailer>();
        trailerController = Object.FindObjectOfType<TrailerController>();
        towButton = TowGUIButton.Instance;
        counter = CheckPointCounter.instance;
        gearStick = Object.FindObjectOfType<GearStick>();
        carCamera = Object.FindObjectOfType<CarCamera>();
        PlayerInput.Instance.ActionInputRegistered += (action, args) => heardGear = action.ToString();
    }

    protected ExtendableCheckpoint MakeCheckpoint(string name, Vector3 position, TowTruckCheckpointExtension.TowObjectSource source)
    {
        return TowLevelScene.BuildCheckpoint(name, position, source);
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
