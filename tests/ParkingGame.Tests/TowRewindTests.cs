/*
 * Tests rewinding the tow level. Each test builds checkpoints with state recorders, loads the
 * level and drives the engine forward with ticks and timed runs. It then calls StartRewind, one or
 * more RewindTo and StopRewind on the shared GameStateRecorder, and asserts the car's tow state,
 * pose, checkpoint flags and HUD text. Times passed to RewindTo come from the recorder's
 * RecordedTime or from the car's own records, so they fall on the recorded timeline.
 */
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Gameplay.Record;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;
using Source = TowTruckCheckpointExtension.TowObjectSource;

/// <summary>The tow level with a GameStateRecorder, the checkpoint recorders and the car's
/// recorder (added to the car prefab before the level starts).</summary>
public class TowRewindTests : TowScene
{
    readonly GameStateRecorder recorder;

    /// <summary>
    /// xUnit builds a new instance per test, so each test gets its own recorder, and the component
    /// is added to the loaded car prefab before any LoadLevel spawns the car.
    /// </summary>
    public TowRewindTests()
    {
        recorder = Make<GameStateRecorder>("Recorder");
        ((GameObject)Resources.Load("TowObjects/Car")).AddComponent<TowObjectStateRecorder>();
    }

    /// <summary>
    /// Must be called before LoadLevel. The two recorder components let a rewind restore the
    /// checkpoint and its extension.
    /// </summary>
    ExtendableCheckpoint Checkpoint(string name, Vector3 position, Source source)
    {
        var point = MakeCheckpoint(name, position, source);
        point.gameObject.AddComponent<ICheckpointStateRecorder>();
        point.gameObject.AddComponent<ExtendableCheckpointStateRecorder>();
        return point;
    }

    /// <summary>Parks on the pickup, waits, taps the tow button and runs until the car is hooked;
    /// gives the time of the tap.</summary>
    float HookAfterParking(ExtendableCheckpoint pickup, float wait)
    {
        // Parks exactly on the pickup. The two ticks and the wait pass before the tap time is
        // read, so the returned value is the recorded time at the tap.
        Park(pickup, Vector3.zero);
        Engine.Tick();
        Engine.Tick();
        Engine.Run(wait);
        float tap = recorder.RecordedTime;
        towButton.HandleColliderTouchUp(new ObserverTouch());
        // The hook must be finished within these 4.5 seconds, or the assertion below fails.
        Engine.Run(4.5f);
        Assert.Equal(TowedObjectState.Hooked, SpawnedCar().TowState);
        return tap;
    }

    /// <summary>The time at that progress from the last record before the car was pushed to
    /// x = 3 to the first record after.</summary>
    static float AroundThePush(TowObject car, float progress)
    {
        // Only records with a non-negative FrameTime are used.
        var records = car.GetComponent<TowObjectStateRecorder>().Records.Where(r => r.FrameTime >= 0);
        // The earliest record at exactly x = 3, which the tests set directly. If there is none,
        // Min throws on the empty sequence.
        float pushed = records.Where(r => r.bodyPositionX == 3).Min(r => r.FrameTime);
        // For example, with the last earlier record at 0.28 and the push at 0.30, a progress of
        // 0.5 gives 0.29.
        return Mathf.Lerp(records.Where(r => r.FrameTime < pushed).Max(r => r.FrameTime), pushed, progress);
    }

    /// <summary>
    /// Checks every sign that the car is detached: no parent, one child on the front wheel, no
    /// joint, layer 0, kinematic body and an inactive trailer controller.
    /// </summary>
    void AssertOffTheTrailer(TowObject car)
    {
        Assert.Null(car.transform.parent);
        Assert.Equal(1, car.myWheels.frontWheels[0].transform.childCount);
        Assert.False(car.jointConnected);
        Assert.Equal(0, car.staticColliders.layer);
        Assert.True(car.GetComponent<Rigidbody>().isKinematic);
        Assert.False(trailerController.isActive);
    }

    [Fact]
    public void RewindUnhooksTheCarToItsPoseAndAStopInTheHookOrReleaseRestartsIt()
    {
        var pickup = Checkpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        LoadLevel();
        var car = SpawnedCar();
        Engine.Run(0.3f);
        // Teleporting from x = 0 to x = 3 leaves a jump in the records that AroundThePush can
        // find.
        car.transform.position = new Vector3(3, 0, 17.75f);
        float tap = HookAfterParking(pickup, 0.3f);

        recorder.StartRewind();
        // Halfway through the push lands before the hook, so the car is off the trailer at x =
        // 1.5, half of 3.
        recorder.RewindTo(AroundThePush(car, 0.5f));
        AssertOffTheTrailer(car);
        AssertNear(new Vector3(1.5f, 0, 17.75f), car.transform.position);
        // 1.5 seconds after the tap falls inside the hook, so the car is Busy. Stopping there and
        // running 4.5 seconds lets the hook finish again.
        recorder.RewindTo(tap + 1.5f);
        Assert.Equal(TowedObjectState.Busy, car.TowState);
        recorder.StopRewind();
        Engine.Run(4.5f);
        Assert.Equal(TowedObjectState.Hooked, car.TowState);
        Assert.Same(trailer.transform.GetChild(0).GetChild(0), car.transform.parent);

        // The car signs up to the button again before the release tap.
        car.SignUpToButton();
        towButton.HandleColliderTouchUp(new ObserverTouch());
        float release = recorder.RecordedTime;
        Engine.Run(4);
        Assert.Equal(TowedObjectState.Released, car.TowState);
        recorder.StartRewind();
        // 1.5 seconds after the release tap is inside the release, which restarts after the stop.
        recorder.RewindTo(release + 1.5f);
        Assert.Equal(TowedObjectState.Busy, car.TowState);
        recorder.StopRewind();
        Engine.Run(3);
        Assert.Equal(TowedObjectState.Released, car.TowState);
    }

    [Fact]
    public void CheckpointRewindBringsBackTheVisitAndTheFlagsAndTheTowStepGoesOn()
    {
        var pickup = Checkpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        var dropOff = Checkpoint("DropOff", new Vector3(30, 0, 20), Source.None);
        var extension = pickup.GetComponent<TowTruckCheckpointExtension>();
        LoadLevel();
        float tap = HookAfterParking(pickup, 0.5f);
        // Once hooked, the pickup is unregistered and disabled.
        Assert.False(pickup.isRegistered || pickup.enabled || extension.IsRegistered);

        recorder.StartRewind();
        // Just before the tap, the pickup is again the active, registered and unvisited waypoint.
        recorder.RewindTo(tap - 0.2f);
        Assert.False(pickup.IsVisited || extension.IsActive);
        Assert.True(pickup.isRegistered && pickup.enabled && extension.IsRegistered);
        Assert.Same(pickup, WaypointManager.Instance.ActiveWaypoint);
        // One second after the tap, the visit is back and the drop-off is active.
        recorder.RewindTo(tap + 1);
        Assert.True(pickup.IsVisited && extension.IsActive);
        Assert.False(pickup.enabled);
        Assert.Same(dropOff, WaypointManager.Instance.ActiveWaypoint);
        recorder.StopRewind();
        Engine.Run(4.5f);
        Assert.Equal(TowedObjectState.Hooked, SpawnedCar().TowState);
        Assert.Equal("CONTINUE YOUR ROUTE", counter.GetText());
        Assert.False(extension.IsRegistered || extension.IsActive);
    }

    [Fact]
    public void WhatWasRecordedAfterAStoppedRewindNoLongerCounts()
    {
        var pickup = Checkpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        var extension = pickup.GetComponent<TowTruckCheckpointExtension>();
        LoadLevel();
        float tap = HookAfterParking(pickup, 0.5f);
        // Stopping before the tap drops the later timeline. The 4 seconds that follow have no tap,
        // so tap + 3.7 shows a free car at its spawn spot.
        recorder.StartRewind();
        recorder.RewindTo(tap - 0.2f);
        recorder.StopRewind();
        Assert.True(towButton.gameObject.activeSelf);
        Assert.Equal("HOOK UP FRONT OF THE CAR!", counter.GetText());
        Engine.Run(4);

        recorder.StartRewind();
        recorder.RewindTo(tap + 3.7f);
        AssertOffTheTrailer(SpawnedCar());
        Assert.Equal(TowedObjectState.Free, SpawnedCar().TowState);
        AssertNear(new Vector3(0, 0, 17.75f), SpawnedCar().transform.position);
        Assert.False(pickup.IsVisited || extension.IsActive);
        Assert.True(pickup.isRegistered && extension.IsRegistered);
    }

    [Fact]
    public void TheCarIsSetBetweenTwoRecordsByTheProgressAndToTheFirstRecordBeforeIt()
    {
        Checkpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        LoadLevel();
        var car = SpawnedCar();
        var mesh = car.myWheels.allWheels[0].transform.GetChild(0);
        Engine.Run(0.3f);
        car.transform.position = new Vector3(3, 0, 17.75f);
        // These changes to the wheel mesh, 0.2 up and 90 degrees of rotation, happen at the same
        // frame as the push.
        mesh.localPosition = new Vector3(0, 0.2f, 0);
        mesh.localRotation = Quaternion.Euler(90, 0, 0);
        Engine.Run(0.5f);

        recorder.StartRewind();
        recorder.RewindTo(0);
        AssertNear(new Vector3(0, 0, 17.75f), car.transform.position);
        // A quarter of the way through gives x = 0.75 (0.25 × 3) and mesh y = 0.05 (0.25 × 0.2).
        recorder.RewindTo(AroundThePush(car, 0.25f));
        AssertNear(new Vector3(0.75f, 0, 17.75f), car.transform.position);
        AssertNear(new Vector3(0, 0.05f, 0), mesh.localPosition);
        recorder.RewindTo(recorder.RecordedTime);
        AssertNear(new Vector3(0, 0.2f, 0), mesh.localPosition);
        recorder.RewindTo(AroundThePush(car, 0.5f));
        // Half of the 90-degree turn is 45 degrees. It is compared through the rotated up vector
        // rather than the quaternion itself.
        AssertNear(Quaternion.Euler(45, 0, 0) * Vector3.up, mesh.localRotation * Vector3.up);
    }
}
