using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;
using UnityEngine;
using Xunit;

public class CoreTests : TestScene
{
    [Fact]
    public void LevelFlowLoadsWaitsForThrottleRestartsAndEnds()
    {
        // The cab is scaled 2 in x and the rig's root is turned 90 degrees about y; the load must
        // keep that turn, as checked below.
        var cab = MakeRig();
        cab.transform.localScale = new Vector3(2, 1, 1);
        cab.transform.root.rotation = Quaternion.Euler(0, 90, 0);
        var events = new List<string>();
        var manager = Make<GameManager>("GameManager");
        manager.LevelPreload += () => events.Add("preload");
        manager.VehicleLoaded += () => events.Add("vehicle " + (manager.Vehicle == cab));
        manager.LevelLoaded += () => events.Add("loaded");
        manager.GameRestart += () => events.Add("restart");
        manager.GameFinished += () => events.Add("finished " + manager.GameResult);
        GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
        GameSettings.Instance.levelSettings.LevelName = "level07";
        // Two ticks run the whole load; the event list shows the order preload, vehicle, loaded,
        // and that Vehicle is already the cab when VehicleLoaded fires.
        Engine.Tick();
        Engine.Tick();

        Assert.Equal(new[] { "preload", "vehicle True", "loaded" }, events);
        Assert.Same(manager.Trailers[0], manager.Trailer);
        Assert.Single(manager.Trailers);
        // level07 gives index 6.
        Assert.Equal(6, manager.LevelIndex);
        Assert.Equal(1, manager.VehicleSize.cabBounds.size.z, 3);
        Assert.Equal(2.5f, manager.VehicleSize.totalBounds.size.z, 3);
        Assert.Equal(90, cab.transform.root.eulerAngles.y, 3);
        Assert.True(manager.IsLevelLoaded && manager.IsGameStarted && !manager.IsLoadingLevel);
        Assert.Equal(GameState.WaitingForPlayer, manager.GameState);

        // One tick with remote throttle 1 moves the game from WaitingForPlayer to Playing; remote
        // input is switched off again right after.
        PlayerInput.Instance.UseRemote = true;
        PlayerInput.Instance.Throttle = 1;
        Engine.Tick();
        PlayerInput.Instance.UseRemote = false;
        Assert.Equal(GameState.Playing, manager.GameState);

        events.Clear();
        manager.RestartGame();
        Engine.Tick();
        // A restart raises GameRestart first, then the same load sequence within one tick.
        Assert.Equal(new[] { "restart", "preload", "vehicle True", "loaded" }, events);

        events.Clear();
        // Only the first end result counts: Success is dropped, and GameFinished comes only after
        // the end animation has run (1.2 s here).
        manager.PlayEndGameAnimation(GameResult.Failed);
        manager.PlayEndGameAnimation(GameResult.Success);
        Assert.Empty(events);
        Engine.Run(1.2f);
        Assert.Equal(new[] { "finished Failed" }, events);
        Assert.Equal(GameState.Finished, manager.GameState);
    }

    [Fact]
    public void FinishMonitorEndsTheGameWithSuccess()
    {
        MakeRig(0);
        var manager = MakeGameManager();
        var monitor = Make<TestFinish>("EndZone");
        LoadLevel();
        // With MakeRig(0), the manager has no Trailers list.
        Assert.Null(manager.Trailers);
        // Once CanEndGame returns true, the monitor ends the game, reported after the same end
        // animation as above.
        monitor.canEnd = true;
        Engine.Run(1.2f);
        Assert.Equal(GameState.Finished, manager.GameState);
        Assert.Equal(GameResult.Success, manager.GameResult);
    }

    class TestFinish : GameFinishMonitor
    {
        public bool canEnd;
        protected override bool CanEndGame() { return canEnd; }
    }

    [Fact]
    public void LevelSettingsPreferTheConfigAndFallBack()
    {
        var settings = GameSettings.Instance.levelSettings;
        settings.GameMode = GameMode.Template;
        settings.VehicleType = VehicleType.Car9;
        settings.SceneryName = "Harbour";
        settings.LevelName = "level12";
        // level12's config overrides the hand-set Car9 with Car2, while SceneryName keeps the
        // hand-set Harbour.
        Assert.Equal(VehicleType.Car2, settings.VehicleType);
        Assert.Equal("Harbour", settings.SceneryName);

        settings.LevelName = "FreeRoam";
        // With FreeRoam, the hand-set Car9 is returned; in Sandbox mode, SceneryName gives the
        // level name instead of Harbour.
        Assert.Equal(VehicleType.Car9, settings.VehicleType);
        settings.GameMode = GameMode.Sandbox;
        Assert.Equal("FreeRoam", settings.SceneryName);
        Assert.True(settings.IsModeSandbox());

        // The loaded copy is taken while the mode is Sandbox, with level03;
        // ResetLevelSettingsToLoaded writes both back over the later Template change.
        GameSettings.Instance.loadedLevelSettings = new LevelSettings(settings) { LevelName = "level03" };
        settings.GameMode = GameMode.Template;
        GameSettings.Instance.ResetLevelSettingsToLoaded();
        Assert.Equal(GameMode.Sandbox, settings.GameMode);
        Assert.Equal("level03", settings.LevelName);
    }

    [Fact]
    public void PlayerInputReadsNamedControlsOnceTheLevelHasLoaded()
    {
        var input = PlayerInput.Instance;
        input.IsEnabled = false;
        input.UseRemote = false;
        var steer = Make<InputControll>("Steer");
        var brakes = Make<InputControll>("Brakes");
        steer.Value = -0.5f;
        brakes.Value = 0.25f;
        // Before a level has loaded, the input ignores the named controls: Steer reads 0 and
        // Brakes reads 1.
        Assert.Equal(0, input.Steer);
        Assert.Equal(1, input.Brakes);

        var boat = new GameObject("Boat").AddComponent<Boat>();
        boat.SteeringSensitivity = 1;
        GameSettings.Instance.levelSettings.VehicleType = VehicleType.Car3;
        MakeGameManager("FreeRoam");
        LoadLevel();
        Assert.Equal(-0.5f, input.Steer);
        Assert.Equal(0.25f, input.Brakes);
        // No Throttle control was made, so Throttle reads 0 after loading.
        Assert.Equal(0, input.Throttle);
        Assert.Equal(1.3f, PlayerInput.minSteerSensitivity, 4);
        Assert.Equal(0.7f, PlayerInput.maxSteerSensitivity, 4);
        // Loading also sets ManualReverse on the Boat in the scene.
        Assert.True(boat.ManualReverse);

        // Remote input overrides the named controls.
        input.UseRemote = true;
        input.Steer = 0.75f;
        Assert.Equal(0.75f, input.Steer);
        input.UseRemote = false;

        PlayerInput.InputActions? action = null;
        input.ActionInputRegistered += (a, args) => action = a;
        input.GearUp();
        Assert.Equal(PlayerInput.InputActions.GearUp, action);
    }

    [Fact]
    public void TrailerControllerJoinsAndHidesTheTrailer()
    {
        var cab = MakeRig();
        // The controller sits on the cab's parent; the CharacterJoint added to the cab here
        // carries the swing limit 30 that is found again after EnableTrailer.
        var controller = cab.transform.parent.gameObject.AddComponent<TrailerController>();
        var template = cab.gameObject.AddComponent<CharacterJoint>();
        template.anchor = new Vector3(0, 0, -0.5f);
        template.swing1Limit = new SoftJointLimit { limit = 30 };
        var bed = Make<MeshRenderer>("Bed", cab.transform);
        bed.enabled = false;
        controller.meshRenderersToSwitch = new[] { (MeshRenderer)bed };
        var manager = MakeGameManager();
        LoadLevel();
        var trailer = manager.Trailer;
        // After loading, the trailer exists but is inactive.
        Assert.False(trailer.gameObject.activeSelf);

        cab.transform.position = new Vector3(5, 0, 0);
        cab.transform.rotation = Quaternion.Euler(0, 90, 0);
        Engine.Tick();
        // With the cab at x 5 and facing +x (yaw 90), one tick puts the trailer 1.5 behind it, at
        // x 3.5.
        AssertNear(new Vector3(3.5f, 0, 0), trailer.transform.position);

        controller.EnableTrailer(true);
        var joint = cab.GetComponent<CharacterJoint>();
        Assert.Same(trailer.GetComponent<Rigidbody>(), joint.connectedBody);
        Assert.Equal(30, joint.swing1Limit.limit);
        Assert.True(bed.enabled && trailer.gameObject.activeSelf);
        Assert.False(trailer.GetComponent<Rigidbody>().isKinematic);

        controller.EnableTrailer(false);
        // Disabling removes the cab's joint, seen after one tick, and hides the bed and trailer
        // again.
        Engine.Tick();
        Assert.Null(cab.GetComponent<CharacterJoint>());
        Assert.False(bed.enabled || trailer.gameObject.activeSelf);
    }

    [Fact]
    public void FuelTankFillsAndCompletesOnce()
    {
        var tank = Make<FuelTankObject>("Tank");
        var second = Make<FuelTankObject>("Tank2");
        Engine.Tick();
        // One tick leaves only the first tank; the second compares equal to null.
        Assert.True(second == null);
        int completed = 0;
        tank.TapTargetCompleted += () => completed++;
        tank.SetupTargetValues(0.1f, 0.1f, 1);
        for (int i = 0; i < 10; i++) tank.CountTap();
        // After 10 taps, Progress is 0.6; the rest fills over the next second, and
        // TapTargetCompleted is raised once.
        Assert.Equal(0.6f, tank.Progress, 3);
        Engine.Run(1);
        Assert.Equal(1, tank.Progress);
        Assert.Equal(1, completed);
        Assert.False(tank.isActive);
    }

    [Fact]
    public void LevelLoadTweaksApplyOnLevelLoaded()
    {
        // The light starts inactive so that the bias settings are in place before it is activated.
        var light = Make<Light>("Sun", null, false);
        var bias = light.gameObject.AddComponent<ChangeShadowBiasVehicleDepending>();
        bias.settings = new[] { new CarSettingBiasValue { carSetting = VehicleType.Car1, biasValue = 0.3f } };
        light.gameObject.SetActive(true);
        light.gameObject.AddComponent<RemoveLightMapsOnOpenGLES2>();
        var ground = Make<MeshRenderer>("Ground");
        ground.lightmapIndex = 2;
        ground.gameObject.AddComponent<StaticBatchingAfterLevelLoaded>();
        var obstacle = Make<MeshRenderer>("Obstacle");
        obstacle.gameObject.AddComponent<StaticBatchingAfterLevelLoadedObstacles>();
        // The ES 2.0 version string is what the lightmap removal checked below depends on; it is
        // set back to 3.0 before the asserts, so no later test sees ES 2.0.
        SystemInfo.graphicsDeviceVersion = "OpenGL ES 2.0";
        GameSettings.Instance.levelSettings.LevelName = "level06";
        Make<GameManager>("GameManager");
        Engine.Tick();
        // After the first tick nothing is batched yet; after two more, batching and the other
        // tweaks are in place.
        Assert.False(ground.isPartOfStaticBatch || obstacle.isPartOfStaticBatch);

        Engine.Tick();
        Engine.Tick();
        SystemInfo.graphicsDeviceVersion = "OpenGL ES 3.0";
        // 0.3 is the bias given for Car1 in the settings above.
        Assert.Equal(0.3f, light.shadowBias);
        Assert.Equal(-1, ground.lightmapIndex);
        Assert.True(ground.isPartOfStaticBatch && obstacle.isPartOfStaticBatch);
    }
}
