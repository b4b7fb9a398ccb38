/*
 * Plays two kinds of level ending through the engine: precise parking and following a ghost car.
 * For parking, a cab and trailer must enter an end-zone trigger, stop near the placement markers
 * and hold still. For following, the cab's distance behind the ghost decides success or failure.
 * Helpers build each scene, load the level and fake trigger entries with SendMessage. Another
 * helper ticks while pinning the cab at a set distance behind the ghost. The tests then read the
 * manager's state and result, the finish count, the HUD and the message text.
 */
using ParkingGame.CameraAnimation;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using ParkingGame.Waypoints;
using UnityEngine;
using ValvitixGhost;
using Xunit;
using Finish = ParkingGame.Levels.FollowVehicleFinish.GameFinishType;

public class LevelFinishTests : TestScene
{
    Vehicle cab;
    GameManager manager;
    PreciseParkingFinish parking;
    FollowIndicator indicator;
    exSpriteFont message;
    /// <summary>
    /// Counts FinishGame events, so tests can check the event fires once per finish and again after
    /// a restart.
    /// </summary>
    int finishes;

    /// <summary>A rig of cab and one trailer, the end zone with its trigger, and the two placement
    /// markers where the rig stands.</summary>
    void MakeParkingScene(string level)
    {
        cab = MakeRig();
        manager = MakeGameManager(level);
        parking = Make<BoxCollider>("EndZone").gameObject.AddComponent<PreciseParkingFinish>();
        parking.FinishGame += () => finishes++;
        new GameObject("TruckMark").tag = "TruckPlacement";
        new GameObject("TrailerMark").tag = "TrailerPlacement";
        // Only the trailer marker is moved, to z = -1.5; the truck marker stays at the origin.
        GameObject.FindWithTag("TrailerPlacement").transform.position = new Vector3(0, 0, -1.5f);
    }

    void Enter(Component part)
    {
        // Calls the trigger callback directly with the end zone's collider, so no physics step is
        // needed to count a part as entered.
        part.gameObject.SendMessage("OnTriggerEnter", parking.GetComponent<BoxCollider>());
    }

    [Fact]
    public void PreciseParkingEndsOnceWhenStoppedOnTheMarkers()
    {
        MakeParkingScene("level01");
        cab.gameObject.AddComponent<TouchScreenCarController>();
        var waypoint = Make<Waypoint>("Waypoint");
        LoadLevel();
        Assert.Equal(0.6f, parking.RequiredPrecision, 3);
        Enter(cab);
        Enter(manager.Trailer);
        Engine.Tick();
        // Both parts have entered, yet the zone does not count before the waypoint is visited.
        Assert.False(parking.IsInFinishZone);

        waypoint.VisitWaypoint();
        // With the cab 3 units off its marker, precision reads 0.4, below the level's required
        // 0.6. The rig is stopped, but no finish is raised.
        cab.transform.position = new Vector3(3, 0, 0);
        Engine.Tick();
        Engine.Tick();
        Assert.True(parking.IsInFinishZoneStopped);
        Assert.Equal(0.4f, parking.ParkingPrecision, 3);
        Assert.Equal(0, finishes);

        cab.transform.position = Vector3.zero;
        // Back on the marker, holding for 1.2 seconds gives exactly one finish. The engine is off,
        // and full remote throttle afterwards leaves the cab at rest.
        Engine.Run(1.2f);
        Assert.Equal(1, finishes);
        Assert.False(cab.IsEngineRunning);
        Assert.Equal(GameResult.Success, manager.GameResult);
        Assert.Equal(GameState.Finished, manager.GameState);
        PlayerInput.Instance.UseRemote = true;
        PlayerInput.Instance.Throttle = 1;
        Engine.Tick();
        PlayerInput.Instance.UseRemote = false;
        AssertNear(Vector3.zero, cab.GetComponent<Rigidbody>().velocity);

        // A restart clears the zone state and restarts the engine but keeps the FinishGame
        // subscription, so the second finish raises the count to 2.
        manager.RestartGame();
        LoadLevel();
        Assert.False(parking.IsInFinishZone);
        Assert.Equal(1, finishes);
        Assert.True(cab.IsEngineRunning);
        Enter(cab);
        Enter(manager.Trailer);
        waypoint.VisitWaypoint();
        Engine.Run(1.2f);
        Assert.Equal(2, finishes);
        Assert.Equal(GameState.Finished, manager.GameState);
    }

    [Fact]
    public void FinishZoneNeedsEveryPartTheRightWayAndAStopAtTheLevelsPrecision()
    {
        MakeParkingScene("level11");
        LoadLevel();
        // level11 requires 0.7, while level01 requires 0.6.
        Assert.Equal(0.7f, parking.RequiredPrecision, 3);
        Enter(cab);
        Engine.Tick();
        Assert.False(parking.IsInFinishZone);
        // With only the cab inside, the zone fails until requireAllPartsInEndZone is turned off.
        // The forward velocity then keeps the rig in the zone but not stopped. Turning the cab by
        // 180 degrees takes it out of the zone.
        parking.requireAllPartsInEndZone = false;
        cab.GetComponent<Rigidbody>().velocity = Vector3.forward;
        Engine.Tick();
        Engine.Tick();
        Assert.True(parking.IsInFinishZone);
        Assert.False(parking.IsInFinishZoneStopped);
        cab.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Tick();
        Assert.False(parking.IsInFinishZone);
        Assert.Equal(0, finishes);
    }

    GhostPlayer Ghost
    {
        get { return GhostManager.Instance.ghostCar; }
    }

    /// <summary>The follow level: the rig's cab at the start, the ghost's prefab and manager, the
    /// follow HUD and message line, the ghost level element and the finish.</summary>
    FollowVehicleFinish MakeFollowScene(Finish finishType)
    {
        cab = MakeRig(0);
        manager = MakeGameManager();
        var prefab = Make<GhostPlayer>("GhostCar");
        prefab.gameObject.AddComponent<MeshRenderer>();
        // The prefab is registered with the engine under this path before the ghost manager is
        // created.
        Engine.RegisterAsset("Ghosts/GhostCar", prefab.gameObject);
        Make<GhostManager>("Ghosts");
        indicator = Make<FollowIndicator>("FollowHud");
        indicator.carIndicator = Make<TranslatePosition>("CarMark", indicator.transform, false);
        indicator.barProgress.fill = Make<exSprite>("Bar", indicator.transform, false);
        indicator.distanceTimer = Make<exSpriteFont>("Timer", indicator.transform, false);
        message = Make<exSpriteFont>("Messages");
        message.gameObject.AddComponent<MessageDisplayManager>();
        Make<GhostLevelElement>("GhostLevel");
        var finish = Make<FollowVehicleFinish>("Follow");
        finish.gameFinishType = finishType;
        LoadLevel();
        return finish;
    }

    /// <summary>Ticks for that long, at least once, keeping the cab that far behind the ghost.</summary>
    void Follow(float distance, float seconds = 0)
    {
        // Because the loop uses <=, it runs once when seconds is 0 and once per sixtieth of a
        // second otherwise; 13.2 seconds gives about 793 ticks.
        for (float time = 0; time <= seconds; time += 1 / 60f)
        {
            // The cab is placed straight behind the ghost along the ghost's forward direction, so
            // only the distance varies.
            cab.transform.position = Ghost.transform.position - Ghost.transform.forward * distance;
            Engine.Tick();
        }
    }

    [Fact]
    public void FollowingTheGhostToTheEndOfItsDriveSucceeds()
    {
        var finish = MakeFollowScene(Finish.EndWhenOutOfBounds);
        AssertNear(new Vector3(0, 0, 20), Ghost.transform.position);
        Follow(17.5f);
        Assert.True(indicator.IsEnabled && indicator.carIndicator.gameObject.activeSelf);
        Assert.Same(Ghost.transform, indicator.carIndicator.worldTarget);
        // At 17.5 behind, the indicator shows the ghost as its target and a progress of 0.5.
        Assert.Equal(0.5f, indicator.Progress, 2);

        Follow(20, 13.2f);
        // Following at 20 for 13.2 seconds lets the ghost reach (42, 0, 56), and the level ends in
        // success.
        AssertNear(new Vector3(42, 0, 56), Ghost.transform.position);
        Assert.Equal(GameResult.Success, manager.GameResult);
        Assert.Equal(GameState.Finished, manager.GameState);

        finish.minDistance = 4;
        finish.warningZoneTimer = 3;
        finish.gameFinishType = Finish.WaitWhenOutOfBounds;
        var copy = Make<FollowVehicleFinish>("Copy");
        // Saving and loading the element parameters carries minDistance, warningZoneTimer and the
        // finish type over to a fresh finish.
        copy.LoadElementParameters(finish.SaveElementParameters());
        Assert.Equal(4, copy.minDistance);
        Assert.Equal(3, copy.warningZoneTimer);
        Assert.Equal(Finish.WaitWhenOutOfBounds, copy.gameFinishType);
    }

    [Fact]
    public void EndWhenOutOfBoundsFailsAtOnceWithItsMessageShownOnceAndAgainAfterARestart()
    {
        MakeFollowScene(Finish.EndWhenOutOfBounds);
        // At 8 behind, the cab is in the TooClose bracket, and EndWhenOutOfBounds fails the level
        // on that first tick.
        Follow(8);
        Assert.Equal(FollowIndicator.DistanceBracket.TooClose, indicator.distance);
        Assert.Equal("Too close, they spotted you!", message.text);
        Assert.Equal(GameResult.Failed, manager.GameResult);

        Engine.Run(2.1f);
        // After the restart and reload, the same distance shows the message again and finishes the
        // game.
        manager.RestartGame();
        LoadLevel();
        Follow(8, 1.2f);
        Assert.Equal("Too close, they spotted you!", message.text);
        Assert.Equal(GameState.Finished, manager.GameState);
    }

    [Fact]
    public void WaitWhenOutOfBoundsFailsWhenTheTimerRunsOut()
    {
        var finish = MakeFollowScene(Finish.WaitWhenOutOfBounds);
        finish.warningZoneTimer = 3;
        // At 29 behind, the too-far warning shows and the countdown appears; moving back to 20
        // hides the countdown.
        Follow(29);
        Assert.Equal("You're getting too far", message.text);
        Assert.True(indicator.distanceTimer.gameObject.activeSelf);
        Follow(20);
        Assert.False(indicator.distanceTimer.gameObject.activeSelf);

        // Under WaitWhenOutOfBounds, being too close starts the 3-second countdown instead of
        // failing. After 2.9 seconds it reads 1 and the game still waits; 0.2 seconds more runs it
        // out, the level fails and the countdown hides.
        Follow(8, 2.9f);
        Assert.Equal("1", indicator.distanceTimer.text);
        Assert.Equal(GameState.WaitingForPlayer, manager.GameState);
        Follow(8, 0.2f);
        Assert.Equal("You got too close!", message.text);
        Assert.Equal(GameResult.Failed, manager.GameResult);
        Assert.False(indicator.distanceTimer.gameObject.activeSelf);
    }
}
