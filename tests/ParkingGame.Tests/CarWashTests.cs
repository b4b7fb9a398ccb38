using System;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using UnityEngine;
using Xunit;
using State = CarWash.CarWashState;

/// <summary>The tow scene's car with a car wash: the station with four path points 3 apart ahead of
/// the car, the wash controller (4 units a second) with its recorder, the wash camera, and a floor
/// that rises by 0.2 at z 5.</summary>
public class CarWashTests : TowScene, IDisposable
{
    readonly GameStateRecorder recorder;
    readonly CarWash wash;
    readonly CarWashCarController controller;
    /// <summary>
    /// Body() is compared with Assert.Same, so dirty and clean are told apart by reference; clean
    /// is also red, which the see-through test later finds on the wall paint.
    /// </summary>
    readonly Material dirty = new Material(Shader.Find("Standard")) { name = "BodyCOLOR dirty" };
    readonly Material clean = new Material(Shader.Find("Standard")) { name = "BodyCOLOR clean", color = Color.red };
    /// <summary>
    /// Counts PhaseStarted events; a test may reset it to zero so that only later phases are
    /// counted.
    /// </summary>
    int phases;

    /// <summary>The part of physics the stand-in leaves out: the controller moves by its velocity.</summary>
    class BodyMotion : MonoBehaviour
    {
        void FixedUpdate() { transform.position += GetComponent<Rigidbody>().velocity * Time.fixedDeltaTime; }
    }

    public CarWashTests()
    {
        recorder = Make<GameStateRecorder>("Recorder");
        // With unit scale and a unit collider, the cab's bottom sits at y 0, the top of the first
        // ground (centre -0.5, height 1).
        cab.transform.position = new Vector3(0, 0.5f, 0);
        cab.GetComponentInChildren<MeshRenderer>().transform.localScale = Vector3.one;
        ((BoxCollider)cabCollider).size = Vector3.one;
        var swapper = cab.gameObject.AddComponent<CarWashTextureSwapper>();
        swapper.dirtyMaterials = new[] { dirty };
        swapper.cleanMaterials = new[] { clean };
        // The first ground spans z -5..5 with its top at 0; the second is centred at z 15 with
        // length 20, so it spans z 5..25 with its top at 0.2.
        Ground(new Vector3(0, -0.5f, 0), 10);
        Ground(new Vector3(0, -0.3f, 15), 20);
        controller = Make<Rigidbody>("WashController").gameObject.AddComponent<CarWashCarController>();
        controller.speed = 200;
        controller.gameObject.AddComponent<CarWashControllerStateRecorder>();
        controller.gameObject.AddComponent<BodyMotion>();
        wash = Make<CarWash>("CarWash");
        wash.phaseDuration = 1;
        wash.points = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            wash.points[i] = new GameObject("Point").transform;
            // Path points at z 3, 6, 9 and 12.
            wash.points[i].position = new Vector3(0, 0, 3 + 3 * i);
        }
        wash.PhaseStarted += () => phases++;
        Make<Camera>("WashCamera").gameObject.AddComponent<CarWashCameraController>();
        PlayerInput.Instance.UseRemote = true;
        PlayerInput.Instance.Throttle = 1;
    }

    public void Dispose()
    {
        PlayerInput.Instance.UseRemote = false;
    }

    static void Ground(Vector3 position, float length)
    {
        var ground = Make<BoxCollider>("Ground");
        ground.transform.position = position;
        ground.size = new Vector3(10, 1, length);
    }

    void Enter()
    {
        // Enters the station through its OnTriggerEnter handler with the cab's collider, without
        // moving the cab into it.
        wash.gameObject.SendMessage("OnTriggerEnter", cabCollider);
    }

    Material Body()
    {
        // First shared material of the first Renderer under the cab; the tests compare it with
        // dirty and clean by reference.
        return cab.GetComponentInChildren<Renderer>().sharedMaterials[0];
    }

    Rigidbody Linked()
    {
        // Null both when the controller has no CharacterJoint and when its joint has no connected
        // body.
        var joint = controller.GetComponent<CharacterJoint>();
        return joint == null ? null : joint.connectedBody;
    }

    [Fact]
    public void TheCarIsLinkedDrivenThroughThePhasesAndComesOutClean()
    {
        // Throttle starts at 0, so the first half second checks that the controller moves after
        // entry without player throttle.
        PlayerInput.Instance.Throttle = 0;
        cabCollider.gameObject.layer = LayerMask.NameToLayer("Default");
        LoadLevel();
        Assert.Same(dirty, Body());
        Enter();
        Assert.Same(cab.GetComponent<Rigidbody>(), Linked());
        Engine.Run(0.5f);
        Assert.Equal(0.2857f, controller.transform.position.z, 3);

        PlayerInput.Instance.Throttle = 1;
        Engine.Run(0.8f);
        Assert.Equal(State.Entrance, wash.WashState);
        Assert.Same(clean, Body());
        Assert.False(PlayerInput.Instance.IsEnabled);
        AssertNear(Vector3.zero, controller.GetComponent<Rigidbody>().velocity);
        Assert.True(CarWashCameraController.Instance.IsActive);
        // Switched here so the end of the wash can be seen to put the car camera back to Back.
        carCamera.Position = RelativeCameraPosition.Right;
        Engine.Run(6f);
        Assert.Equal(State.End, wash.WashState);
        Assert.Equal(3, phases);
        Assert.Same(clean, Body());
        // Matches the cab's starting height 0.5 plus the 0.2 step the floor takes at z 5.
        Assert.Equal(0.7f, controller.transform.position.y, 3);
        Assert.True(PlayerInput.Instance.IsEnabled);
        Assert.False(CarWashCameraController.Instance.IsActive);
        Assert.Equal(RelativeCameraPosition.Back, carCamera.Position);
        // The check for the removed joint waits one tick after End.
        Engine.Tick();
        Assert.Null(Linked());
    }

    [Fact]
    public void ACarEnteringOffThePathIsPutOnItAndArrives()
    {
        LoadLevel();
        // Off the path by 0.3 in x and turned 3 degrees; entering must snap the cab back to (0,
        // 0.5, 0).
        cab.transform.position = new Vector3(0.3f, 0.5f, 0);
        cab.transform.rotation = Quaternion.Euler(0, 3, 0);
        Enter();
        AssertNear(new Vector3(0, 0.5f, 0), cab.transform.position);
        Engine.Run(1f);
        Assert.Equal(State.Entrance, wash.WashState);
    }

    [Fact]
    public void RewindBeforeTheWashShowsTheCarDirtyAndStoppingLinksItAgain()
    {
        LoadLevel();
        Engine.Run(0.5f);
        Enter();
        // Recorder time at entry; the rewind targets below are offsets from it.
        float entered = recorder.RecordedTime;
        Engine.Run(3f);
        Assert.Same(clean, Body());

        recorder.StartRewind();
        // 2.9 s after entry is still inside Wash, and the car is already clean.
        recorder.RewindTo(entered + 2.9f);
        Assert.Equal(State.Wash, controller.currentCarWashState);
        Assert.Same(clean, Body());
        // 0.2 s before entry, the car shows the dirty material again.
        recorder.RewindTo(entered - 0.2f);
        Assert.Same(dirty, Body());
        // 0.3 s after entry, the car is still dirty and, after a tick, the controller holds no
        // joint while rewinding; StopRewind links the cab again.
        recorder.RewindTo(entered + 0.3f);
        Engine.Tick();
        Assert.Null(Linked());
        Assert.Same(dirty, Body());
        recorder.StopRewind();
        Assert.Same(cab.GetComponent<Rigidbody>(), Linked());
        // Resuming from there, 7 s are enough to reach End with the clean body.
        Engine.Run(7f);
        Assert.Equal(State.End, wash.WashState);
        Assert.Same(clean, Body());
    }

    [Fact]
    public void StoppingInAPhaseRunsItAgainAndBeforeTheEntryTheStationWaits()
    {
        LoadLevel();
        Enter();
        Engine.Run(3f);
        phases = 0;
        recorder.StartRewind();
        recorder.RewindTo(1f);
        // Where the car stood then (the car's own recorder is not in this scene).
        cab.transform.position = new Vector3(0, 0.5f, 3 - 1 / 3.5f);
        // Stopping here resumes in the Entrance state with player input still disabled.
        recorder.StopRewind();
        Assert.Equal(State.Entrance, wash.WashState);
        Assert.False(PlayerInput.Instance.IsEnabled);
        Engine.Run(2.6f);
        Assert.Equal(State.Wash, wash.WashState);
        // Phases was reset before the rewind, so 2 counts only phases started after stopping; z
        // near 6 is the second path point.
        Assert.Equal(2, phases);
        Assert.InRange(controller.transform.position.z, 5.9f, 6.1f);

        recorder.StartRewind();
        // Rewinding to 0 goes back before the entry, where the station waits for a car.
        recorder.RewindTo(0f);
        recorder.StopRewind();
        Engine.Run(0.5f);
        // A wheel collider of a different Vehicle is ignored: the station stays in Pre, with no
        // link, a dirty body and the wash camera off.
        wash.gameObject.SendMessage("OnTriggerEnter", Make<WheelCollider>("OtherWheel", Make<Vehicle>("OtherCar").transform));
        Assert.Equal(State.Pre, wash.WashState);
        Assert.Null(Linked());
        Assert.Same(dirty, Body());
        Assert.False(CarWashCameraController.Instance.IsActive);
        Enter();
        Assert.Equal(State.Begin, wash.WashState);
        Assert.Same(cab.GetComponent<Rigidbody>(), Linked());
    }

    [Fact]
    public void SeeThroughMaterialsComeBackAndWaitForTheWashCameraAndTheNextInit()
    {
        var standard = Shader.Find("Standard");
        var glass = new Material(standard) { name = "Glass", color = Color.cyan };
        var paint = new Material(standard) { name = "WallCOLOR" };
        var wall = Make<MeshRenderer>("Wall");
        // Glass fills two slots and paint one.
        wall.sharedMaterials = new[] { glass, paint, glass };
        var seeThrough = Make<ObjectTransparencyController>("SeeThrough");
        LoadLevel();
        seeThrough.Init(new[] { wall.gameObject });
        // The duplicate glass is collected once, and paint is not collected.
        Assert.Equal(new[] { glass }, seeThrough.materials);
        seeThrough.SetTransparency(true);
        Assert.Same(Shader.Find("Transparent/Diffuse"), glass.shader);
        // Turning transparency on also sets paint, which is not in materials, to black with alpha
        // 0.3.
        Assert.Equal(new Color(0, 0, 0, 0.3f), paint.color);
        // Switched to the clean texture first; turning transparency off then gives paint the clean
        // material's red, while glass gets its own shader and cyan back.
        cab.GetComponent<CarWashTextureSwapper>().SetCleanTexture();
        seeThrough.SetTransparency(false);
        Assert.Same(standard, glass.shader);
        Assert.Equal(Color.cyan, glass.color);
        Assert.Equal(Color.red, paint.color);

        seeThrough.SetTransparency(true);
        // Entering the wash puts glass back to Standard, and during the wash a further
        // SetTransparency(true) leaves it there.
        Enter();
        Assert.Same(standard, glass.shader);
        Engine.Run(1f);
        seeThrough.SetTransparency(true);
        Assert.Same(standard, glass.shader);

        // After a restart and reload, materials is null until Init runs again.
        manager.RestartGame();
        LoadLevel();
        Assert.Null(seeThrough.materials);
        seeThrough.Init(new[] { wall.gameObject });
        seeThrough.SetTransparency(true);
        // The end-game animation, once 1.1 s have run, also clears materials and restores glass.
        manager.PlayEndGameAnimation(GameResult.Success);
        Engine.Run(1.1f);
        Assert.Null(seeThrough.materials);
        Assert.Same(standard, glass.shader);
    }
}
