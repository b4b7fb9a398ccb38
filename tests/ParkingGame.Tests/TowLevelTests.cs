/*
 * Tests the tow-truck level on the fixture's cab, trailer, tow button and HUD. One group covers
 * checkpoint scoring and the hint text shown on the timer. Others cover the round trip of element
 * parameters and which checkpoint is highlighted at the start. The rest cover the full tow step: a
 * car spawned beside the pickup, a tap on the tow button that hooks it onto the trailer in timed
 * phases, and a tap at the drop-off that releases it. The restart tests check that this state is
 * reset. Tap and Hook wrap the repeated park, tick and tap sequence.
 */
using ParkingGame.CameraAnimation;
using ParkingGame.Cameras;
using ParkingGame.Gameplay;
using ParkingGame.Waypoints;
using UnityEngine;
using Xunit;
using Source = TowTruckCheckpointExtension.TowObjectSource;

public class TowLevelTests : TowScene
{
    static string TimerText()
    {
        // The hint text is the exSpriteFont on the first child of the TranslatePosition object.
        return Object.FindObjectOfType<TranslatePosition>().transform.GetChild(0).GetComponent<exSpriteFont>().text;
    }

    void Tap()
    {
        // Stands in for the player releasing a touch on the tow button.
        towButton.HandleColliderTouchUp(new ObserverTouch());
    }

    [Fact]
    public void ParkingCheckpointScoresThePlacementAndStartsTheTowStep()
    {
        var pickup = MakeCheckpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        LoadLevel();
        Assert.Same(pickup, WaypointManager.Instance.ActiveWaypoint);

        // Parking at an offset of (0, 0, 5) gives a precision of 0.5 and the text "STOP!".
        Park(pickup, new Vector3(0, 0, 5));
        Engine.Tick();
        Assert.Equal(0.5f, pickup.ParkingPrecision, 3);
        Assert.Equal("STOP!", TimerText());
        // With the angle included and the cab turned 180°, the hint becomes "TURN AROUND!" after
        // two ticks, and the tow button stays hidden.
        pickup.includeAngleInCalculation = true;
        cab.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Tick();
        Engine.Tick();
        Assert.Equal("TURN AROUND!", TimerText());
        Assert.False(towButton.gameObject.activeSelf);

        // The cab exits first, so the next Park starts a fresh entry into the zone.
        pickup.gameObject.SendMessage("OnTriggerExit", cabCollider);
        Assert.False(pickup.IsInFinishZone);
        pickup.includeAngleInCalculation = false;
        Park(pickup, Vector3.zero);
        Engine.Tick();
        Engine.Tick();
        Assert.True(pickup.isRegistered && towButton.gameObject.activeSelf);
        // Registered but not visited. The visit happens only on the tap, as
        // TowStepSpawnsTheCarAndEndsOnHookAndRelease shows.
        Assert.False(pickup.IsVisited);

        pickup.requiredPrecision = 0.8f;
        pickup.textOffset = new Vector3(1, 2, 3);
        pickup.calculateTrailer = true;
        pickup.GetComponent<TowTruckCheckpointExtension>().animationType = CameraPanAnimationType.Left;
        var saved = pickup.SaveElementParameters();
        var copy = MakeCheckpoint("Copy", Vector3.zero, Source.None);
        // The copy was made with Source.None, so the car type and offset restored below come from
        // the extension's saved parameters.
        copy.LoadElementParameters(saved);
        Assert.Equal(0.8f, copy.RequiredPrecision);
        AssertNear(new Vector3(1, 2, 3), copy.textOffset);
        Assert.True(copy.calculateTrailer);
        var extension = copy.GetComponent<TowTruckCheckpointExtension>();
        Assert.Equal(Source.LotusExige, extension.towObjectToSpawn);
        // This offset agrees with the spawn check in the next test, where the car appears at z =
        // 20 − 2.25 = 17.75.
        Assert.Equal(2.25f, extension.positionOffset);
        Assert.Equal(CameraPanAnimationType.Left, extension.animationType);
    }

    [Fact]
    public void AtLevelStartOnlyTheActiveCheckpointIsHighlighted()
    {
        var pickup = MakeCheckpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        var dropOff = MakeCheckpoint("DropOff", new Vector3(30, 0, 20), Source.None);
        LoadLevel();
        Engine.Run(1);
        // After a second, the active checkpoint's frame is at alpha 0.75 and has an iTween. The
        // next checkpoint is disabled and transparent.
        Assert.Equal(0.75f, pickup.GetComponentInChildren<FrameVisual>().Color.a);
        Assert.NotNull(pickup.GetComponentInChildren<iTween>());
        Assert.False(dropOff.enabled);
        Assert.Equal(0, dropOff.GetComponentInChildren<FrameVisual>().Color.a);
    }

    [Fact]
    public void TowStepSpawnsTheCarAndEndsOnHookAndRelease()
    {
        var pickup = MakeCheckpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        var dropOff = MakeCheckpoint("DropOff", new Vector3(30, 0, 20), Source.None);
        dropOff.timerObj = null;
        LoadLevel();
        var car = SpawnedCar();
        AssertNear(new Vector3(0, 0, 17.75f), car.transform.position);
        var dropOffCab = dropOff.GetComponent<Vehicles.VehicleVisualPlacement>().cabOutline;
        // The drop-off's cab outline stays hidden until the pickup is visited.
        Assert.False(dropOffCab.activeSelf);

        Park(pickup, Vector3.zero);
        Engine.Tick();
        Engine.Tick();
        Assert.Equal("HOOK UP FRONT OF THE CAR!", counter.GetText());
        Assert.Equal(RelativeCameraPosition.Right, carCamera.Position);
        // The tap visits the pickup and makes the drop-off active. After 4.5 s the car is hooked,
        // the camera is behind and the gear is 1.
        Tap();
        Assert.True(pickup.IsVisited);
        Assert.Same(dropOff, WaypointManager.Instance.ActiveWaypoint);
        Assert.True(dropOffCab.activeSelf);
        Engine.Run(4.5f);
        Assert.Equal(TowedObjectState.Hooked, car.TowState);
        Assert.Equal("CONTINUE YOUR ROUTE", counter.GetText());
        Assert.Equal(RelativeCameraPosition.Back, carCamera.Position);
        Assert.Equal(1, gearStick.State);

        Park(dropOff, Vector3.zero);
        Engine.Tick();
        Engine.Tick();
        Assert.True(towButton.gameObject.activeSelf);
        Tap();
        // Clearing this means the check below hears only the gear sound from after the release
        // tap.
        heardGear = null;
        Engine.Run(5);
        Assert.Equal(TowedObjectState.Released, car.TowState);
        Assert.Equal("CONTINUE YOUR ROUTE", counter.GetText());
        Assert.Equal("GearUp", heardGear);
        Assert.True(WaypointManager.Instance.VisitedAll);
        dropOff.gameObject.SendMessage("OnTriggerExit", cabCollider);
        Assert.False(dropOff.IsInFinishZone);

        // The GameObject is kept so that Unity's overloaded == can report it destroyed. The car
        // survives the drop-off's removal but goes with the pickup.
        var carObject = car.gameObject;
        Object.Destroy(dropOff.gameObject);
        Engine.Tick();
        Assert.True(car != null);
        Object.Destroy(pickup.gameObject);
        Engine.Tick();
        Assert.True(carObject == null);
    }

    [Fact]
    public void TowObjectHooksOntoTheTrailerReleasesAndRestarts()
    {
        var pickup = MakeCheckpoint("Pickup", new Vector3(0, 0, 20), Source.LotusExige);
        var pause = Make<MenuWindow>("PauseMenu");
        LoadLevel();
        var car = SpawnedCar();
        var joint = car.GetComponent<SpringJoint>();
        var bed = trailer.transform.GetChild(0).GetChild(0);
        Park(pickup, Vector3.zero);
        Engine.Tick();
        Engine.Tick();
        Tap();
        // At the tap the joint anchor is at zero, the car is Busy, the trailer is active and
        // driving input is off.
        AssertNear(Vector3.zero, joint.connectedAnchor);
        Assert.Equal(TowedObjectState.Busy, car.TowState);
        Assert.True(trailer.gameObject.activeSelf);
        Assert.False(PlayerInput.Instance.IsEnabled || cab.GetComponent<TouchScreenCarController>().canDrive);
        // An open pause menu lifts the touch block, and closing the menu restores it.
        pause.Open();
        Assert.False(DragObserver.BlockTouches);
        pause.Close();
        Assert.True(DragObserver.BlockTouches);
        Engine.Run(1.5f);
        // Halfway through the hook, the joint's maxDistance is shrinking.
        Assert.InRange(joint.maxDistance, 0.1f, 1.5f);

        Engine.Run(1.5f);
        // At 3 s the car is pulled onto the trailer bed at (0, 0.8, 1.75). The front wheel's child
        // moves to the trailer's first wheel.
        Assert.Equal(0, joint.maxDistance);
        Assert.Same(bed, car.transform.parent);
        AssertNear(new Vector3(0, 0.8f, 1.75f), car.transform.localPosition);
        Assert.Equal(0, car.myWheels.frontWheels[0].transform.childCount);
        Assert.Equal(1, trailer.GetComponentsInChildren<Wheel>()[0].transform.GetChild(0).childCount);
        // 1.2 s later the load collider is enabled at size (2, 1, 4), and driving is back.
        Engine.Run(1.2f);
        var load = trailer.GetComponentInChildren<BoxCollider>();
        Assert.True(load.enabled);
        AssertNear(new Vector3(2, 1, 4), load.size);
        Assert.True(PlayerInput.Instance.IsEnabled && cab.GetComponent<TouchScreenCarController>().canDrive);

        // This signs the car up to the tow button again, so the next tap releases it.
        car.SignUpToButton();
        Tap();
        // During release the car leaves the bed with its collider on, and the trailer is hidden.
        // The wheel child returns, and the car is non-kinematic while sliding, then kinematic
        // again once Released.
        Engine.Run(1.1f);
        var slide = Object.FindObjectOfType<TowObjectSlideDown>();
        Assert.Null(slide.transform.parent);
        Assert.True(slide.GetComponent<BoxCollider>().enabled);
        Assert.False(trailer.gameObject.activeSelf);
        Assert.Equal(1, car.myWheels.frontWheels[0].transform.childCount);
        Engine.Run(1);
        Assert.False(car.GetComponent<Rigidbody>().isKinematic);
        Engine.Run(1.5f);
        Assert.Equal(TowedObjectState.Released, car.TowState);
        Assert.True(car.GetComponent<Rigidbody>().isKinematic);

        // The car was moved first, so the restart has to put it back at the spawn point.
        car.transform.position = new Vector3(9, 0, 9);
        manager.RestartGame();
        LoadLevel();
        AssertNear(new Vector3(0, 0, 17.75f), car.transform.position);
        Assert.Same(pickup, WaypointManager.Instance.ActiveWaypoint);
        Assert.Equal(TowedObjectState.Free, car.TowState);
        Hook(pickup, car);
        // The restart after a hook frees the car, and it can be hooked again.
        manager.RestartGame();
        LoadLevel();
        Assert.Equal(TowedObjectState.Free, car.TowState);
        Hook(pickup, car);

        car.SignUpToButton();
        Tap();
        // A restart in the middle of the release restores touches, the drag camera and driving.
        manager.RestartGame();
        Assert.False(DragObserver.BlockTouches);
        Assert.True(DragObserver.Instance.Cam.enabled && cab.GetComponent<TouchScreenCarController>().canDrive);
    }

    /// <summary>
    /// Parks at the pickup, ticks twice so the tow button appears, taps, and waits 4.5 s for the
    /// hook to finish.
    /// </summary>
    void Hook(ExtendableCheckpoint pickup, TowObject car)
    {
        Park(pickup, Vector3.zero);
        Engine.Tick();
        Engine.Tick();
        Tap();
        Engine.Run(4.5f);
        Assert.Equal(TowedObjectState.Hooked, car.TowState);
    }
}
