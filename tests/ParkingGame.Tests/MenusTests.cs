/*
 * Checks menu screens against saved progress, purchases and remote settings. It covers mission
 * buttons, which show each level's state, reward and description for the selected vehicle, and the
 * free-roam button's lock count, animation and launch rules. It also covers the currency menu,
 * prefs kept in native storage, and elements shown by culture, plugin readiness or a remote
 * parameter. The constructor points persistent storage at a fresh temporary folder and resets
 * shared singletons, and Dispose deletes the folder. Helpers build mission buttons with one child
 * per state and read which child is active.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Garage;
using IAP;
using ParkingGame.Scoring;
using PluginAgents;
using RemotePrefs;
using Settings;
using UnityEngine;
using ValtaRo.SDK;
using Xunit;

public class MenusTests : TestScene, IDisposable
{
    /// <summary>
    /// A new GUID per test-class instance gives each test its own save folder.
    /// </summary>
    readonly string saveFolder = Path.Combine(Path.GetTempPath(), "MenusTests" + Guid.NewGuid().ToString("N"));

    public MenusTests()
    {
        Application.persistentDataPath = saveFolder;
        // Native storage is restarted after the path changes, so it reads from the empty folder.
        NativeDataStorage.Restart();
        StoreManager.Instance.bought.Clear();
        PluginManagerUtil.SetRemoteParameters(new Dictionary<RemoteParamName, string>());
        // Stores a vehicle type of -1 so no earlier test's selection carries over.
        GarageConfigDataManager.Instance.Config.currentVehicleType = (VehicleType)(-1);
        GameSettings.Instance.levelSettings.GameDifficulty = GameDifficulty.Normal;
    }

    public void Dispose()
    {
        // Deletes recursively every file a test saved; the existence check covers tests that never
        // wrote anything.
        if (Directory.Exists(saveFolder)) Directory.Delete(saveFolder, true);
    }

    static MissionButton[] StartMissions()
    {
        // The manager starts inactive, so its five buttons and their state children exist before
        // it runs; the tick after activation lets it fill them in.
        var manager = Make<MissionsManager>("missions", null, false);
        manager.missionButtons = new List<MissionButton>();
        for (int i = 0; i < 5; i++)
        {
            var button = Make<MissionButton>("button", manager.transform);
            // Each button gets one child named after each missionButtonState value, and Shows
            // finds a state by that name.
            foreach (missionButtonState state in Enum.GetValues(typeof(missionButtonState)))
                new GameObject(state.ToString()).transform.SetParent(button.transform, false);
            manager.missionButtons.Add(button);
        }
        manager.gameObject.SetActive(true);
        Engine.Tick();
        return manager.missionButtons.ToArray();
    }

    static bool Shows(MissionButton button, missionButtonState state)
    {
        for (int i = 0; i < button.transform.childCount; i++)
            if (button.transform.GetChild(i).name == state.ToString()) return button.transform.GetChild(i).gameObject.activeSelf;
        // A state with no matching child counts as not shown.
        return false;
    }

    static void SaveScore(string level, VehicleType vehicle, missionButtonState state, int stars)
    {
        // Every score saved here is for Template mode at Normal difficulty, with only the level,
        // vehicle, state and stars varying.
        LevelScoreDataManager.Instance.SaveLevelScore(level, GameMode.Template, GameDifficulty.Normal, vehicle, new LevelScoreData { LevelState = state, StarCount = stars });
    }

    [Fact]
    public void MissionsShowTheVehiclesLevelsAndSelectTheFurthestOpenOne()
    {
        SaveScore("level01", VehicleType.Car0, missionButtonState.unlocked, 3);
        SaveScore("level02", VehicleType.Car0, missionButtonState.unlocked, 1);
        SaveScore("level05", VehicleType.Car0, missionButtonState.unlocked, 2);
        SaveScore("level06", VehicleType.Car0, missionButtonState.unlocked, 0);
        // Car2 is recorded only as a pref flag, not in StoreManager's bought set, and no IAP item
        // counts as purchased below.
        new RemotePrefsAndroid().SetInt(IAPItemID.iap_car2.ToString(), 1);

        var buttons = StartMissions();

        // Opening the missions writes a Hard lock state for level02, which had a score, and leaves
        // level03, which had none, empty.
        Assert.Equal("unlocked", RemotePrefsAgent.GetString("level02isLockedStateHard"));
        Assert.Equal("", RemotePrefsAgent.GetString("level03isLockedStateHard"));
        // Buttons follow level order: 3 stars shows gold, 1 bronze, and level05's 2 stars silver
        // on the fifth button. The unscored level03 shows plain unlocked, and the fourth button
        // shows blocked without the video option.
        Assert.True(Shows(buttons[0], missionButtonState.unlockedDrivenGold) && Shows(buttons[1], missionButtonState.unlockedDrivenBronze));
        Assert.True(Shows(buttons[2], missionButtonState.unlocked) && Shows(buttons[3], missionButtonState.blockedWithoutVideo));
        Assert.False(Shows(buttons[3], missionButtonState.blockedWithVideo));
        // Rewards read 0 for the 3-star level, 74 for the 1-star level and 120 for the unscored
        // one.
        Assert.Equal(new[] { 0, 74, 120 }, new[] { buttons[0].Reward, buttons[1].Reward, buttons[2].Reward });
        Assert.Equal("Tow the car to its spot.", buttons[4].Description);
        Assert.True(Shows(buttons[4], missionButtonState.unlockedDrivenSilver));
        Assert.All(Enum.GetValues<IAPItemID>(), item => Assert.False(StoreManager.Instance.ItemOrDependenciesPurchaseCheck(item)));
        Assert.Equal("level02", GameSettings.Instance.levelSettings.LevelName);
        Assert.True(Shows(buttons[1], missionButtonState.unlockedSelected));

        // Clicking another button moves both the level name and the selected marker.
        buttons[0].ClickButton();
        Assert.Equal("level01", GameSettings.Instance.levelSettings.LevelName);
        Assert.True(Shows(buttons[0], missionButtonState.unlockedSelected) && !Shows(buttons[1], missionButtonState.unlockedSelected));

        RemotePrefsAgent.SetString("level03isLockedStateHard", "unlocked");
        RemotePrefsAgent.SetString("level05isLockedStateHard", "blocked");
        // Refreshing for Hard rereads the Hard lock prefs set just above: level03 becomes unlocked
        // and selected, and the first button's reward becomes 100.
        MissionsManager.instance.RefreshBasedOnGameDifficulty(GameDifficulty.Hard);
        Assert.Equal(100, buttons[0].Reward);
        Assert.True(Shows(buttons[0], missionButtonState.unlocked) && Shows(buttons[2], missionButtonState.unlocked));
        Assert.Equal("level03", GameSettings.Instance.levelSettings.LevelName);
    }

    [Fact]
    public void ReturningUserGetsTheFirstLevelAndABoughtVehicleItsFirstLevel()
    {
        // Storage is restarted after the played flag is set, so the missions start from the stored
        // values.
        RemotePrefsAgent.SetString("played", "yes");
        NativeDataStorage.Restart();
        SaveScore("level06", VehicleType.Car1, missionButtonState.locked, 0);
        var buttons = StartMissions();
        // For each difficulty value, level01 is written unlocked and level50 blocked.
        foreach (GameDifficulty difficulty in Enum.GetValues(typeof(GameDifficulty)))
        {
            Assert.Equal("unlocked", RemotePrefsAgent.GetString("level01isLockedState" + difficulty));
            Assert.Equal("blocked", RemotePrefsAgent.GetString("level50isLockedState" + difficulty));
        }
        Assert.Equal("level01", GameSettings.Instance.levelSettings.LevelName);

        // Selecting Car1 relabels the buttons for its levels, starting at level06, which shows
        // blocked without video.
        GarageConfigDataManager.Instance.Config.SelectVehicle(VehicleType.Car1);
        Assert.Equal("level06", buttons[0].LevelName);
        Assert.True(Shows(buttons[0], missionButtonState.blockedWithoutVideo));

        // The purchase callback unlocks level06 on the button and in the Easy and Hard prefs.
        CurrencyMenus.OnSpecificGarageVehicleBought();
        Assert.True(Shows(buttons[0], missionButtonState.unlocked));
        Assert.Equal("unlocked", RemotePrefsAgent.GetString("level06isLockedStateEasy"));
        Assert.Equal("unlocked", RemotePrefsAgent.GetString("level06isLockedStateHard"));
    }

    static PlayFreeRoam MakeFreeRoam()
    {
        // The button is built inactive, so its state objects, label and animation are assigned
        // before activation; the tick lets it pick its state.
        var button = Make<Button>("freeRoam", null, false);
        var roam = button.gameObject.AddComponent<PlayFreeRoam>();
        roam.stateLocked = new GameObject("locked");
        roam.stateUnlocked = new GameObject("unlocked");
        roam.remainingCount = Make<Label>("remaining");
        roam.LockStateAnimation = Make<GameObjectAnimation>("lock");
        // A single Scale entry; the lock test later checks that the scale returns to one.
        roam.LockStateAnimation.data = new[] { new AnimationData { type = AnimationData.AnimationType.Scale } };
        button.gameObject.SetActive(true);
        Engine.Tick();
        return roam;
    }

    [Fact]
    public void LockedFreeRoamShowsWhatIsMissingAndPlaysTheLockAnimationOnce()
    {
        StoreManager.Instance.bought.Add(IAPItemID.iap_car1);
        var roam = MakeFreeRoam();
        Assert.True(roam.stateLocked.activeSelf && !roam.stateUnlocked.activeSelf);
        // With only car1 bought, the remaining count reads 1.
        Assert.Equal("1", roam.remainingCount.Text);

        // Two taps 0.5 seconds apart. After 1.1 seconds in all, nothing is playing and the scale
        // is back to one.
        roam.GetComponent<Button>().HandleColliderTouchUp(null);
        Engine.Run(0.5f);
        roam.GetComponent<Button>().HandleColliderTouchUp(null);
        Engine.Run(0.6f);
        Assert.False(roam.LockStateAnimation.IsPlaying);
        Assert.Equal(Vector3.one, roam.LockStateAnimation.transform.localScale);
    }

    [Fact]
    public void UnlockedFreeRoamLoadsTheGameOnlyWithAnAllowedVehicle()
    {
        bool loaded = false;
        // The game scene's registration only sets a flag, so the test can tell whether a load
        // happened.
        UnityEngine.SceneManagement.SceneManager.RegisterScene(UnitySceneManager.GameSceneName, () => loaded = true);
        Make<ABTestManager>("ab").SetOfficialVariant(ABVariants.B);
        StoreManager.Instance.bought.UnionWith(new[] { IAPItemID.iap_car1, IAPItemID.iap_car2 });
        GarageConfigDataManager.Instance.Config.SelectVehicle(VehicleType.Car3);
        var roam = MakeFreeRoam();
        roam.GetComponent<Button>().HandleColliderTouchUp(null);
        Engine.Tick();
        // With Car3 selected, a tap loads nothing. With Car2, the tap fills the level settings at
        // once, and the scene loads on the next tick.
        Assert.False(loaded);

        GarageConfigDataManager.Instance.Config.SelectVehicle(VehicleType.Car2);
        roam.GetComponent<Button>().HandleColliderTouchUp(null);
        var settings = GameSettings.Instance.levelSettings;
        Assert.Equal("FreeRoam", settings.LevelName);
        Assert.Equal(GameMode.Sandbox, settings.GameMode);
        Assert.Equal(GameDifficulty.Hard, settings.GameDifficulty);
        Assert.Equal(VehicleType.Car2, settings.VehicleType);
        Engine.Tick();
        Assert.True(loaded);
    }

    [Fact]
    public void FreeRoamThresholdComesFromRemoteConfigWithFallbacks()
    {
        StoreManager.Instance.bought.Add(IAPItemID.iap_car5);
        // A remote threshold of 3 with one car bought leaves 2. The value many cannot be parsed,
        // and the count falls back to 1.
        PluginManagerUtil.SetRemoteParameters(new Dictionary<RemoteParamName, string> { { RemoteParamName.VEHICLE_COUNT_TO_UNLOCK_FREEROAM, "3" } });
        Assert.Equal("2", MakeFreeRoam().remainingCount.Text);
        PluginManagerUtil.SetRemoteParameters(new Dictionary<RemoteParamName, string> { { RemoteParamName.VEHICLE_COUNT_TO_UNLOCK_FREEROAM, "many" } });
        Assert.Equal("1", MakeFreeRoam().remainingCount.Text);

        StoreManager.Instance.bought.Clear();
        // With nothing bought, FORCE_FREEROAM_UNLOCK set to true shows the unlocked state, and a
        // tap sets the level to FreeRoam.
        PluginManagerUtil.SetRemoteParameters(new Dictionary<RemoteParamName, string> { { RemoteParamName.FORCE_FREEROAM_UNLOCK, "true" } });
        Make<ABTestManager>("ab");
        GarageConfigDataManager.Instance.Config.SelectVehicle(VehicleType.Car0);
        var roam = MakeFreeRoam();
        Assert.True(roam.stateUnlocked.activeSelf);
        roam.GetComponent<Button>().HandleColliderTouchUp(null);
        Assert.Equal("FreeRoam", GameSettings.Instance.levelSettings.LevelName);
    }

    [Fact]
    public void CurrencyButtonOpensTheCommonMenuForItsVehicle()
    {
        var menus = Make<CurrencyMenus>("menus");
        menus.commonMenu = Make<MenuWindow>("common", null, false);
        var button = Make<UnityEngine.UI.Button>("currency", null, false);
        button.gameObject.AddComponent<OpenCurrencyCommonMenu>().vehicleType = VehicleType.Car4;
        button.gameObject.SetActive(true);
        // The click opens the common menu and records Car4 as its vehicle.
        button.onClick.Invoke();
        Assert.True(menus.commonMenu.gameObject.activeSelf);
        Assert.Equal(VehicleType.Car4, menus.CommonMenuVehicle);
    }

    [Fact]
    public void RemotePrefsKeepValuesInNativeStorageAcrossStarts()
    {
        bool loaded = false;
        Action onLoaded = () => loaded = true;
        // Loaded is static, so the handler is removed in finally to keep it from outliving this
        // test.
        RemotePrefsAgent.Loaded += onLoaded;
        try
        {
            var prefs = new RemotePrefsAndroid();
            prefs.SetInt("coins", 250);
            // The first write already raises Loaded.
            Assert.True(loaded);
            prefs.SetString("name", "tow");
            prefs.SetFloat("volume", 0.75f);
            Assert.True(prefs.isAvailable);

            // After a storage restart, the first read raises Loaded again and returns the stored
            // values. Reading the string key name as an int yields the given default of 7.
            NativeDataStorage.Restart();
            loaded = false;
            Assert.Equal(250, prefs.GetInt("coins"));
            Assert.True(loaded && prefs.isAvailable);
            Assert.Equal("tow", prefs.GetString("name"));
            Assert.Equal(0.75f, prefs.GetFloat("volume"));
            Assert.Equal(7, prefs.GetInt("name", 7));
        }
        finally
        {
            RemotePrefsAgent.Loaded -= onLoaded;
        }
    }

    [Fact]
    public void InternetElementsShowByConsentRegionAndPluginReadiness()
    {
        // Each call creates a new element under the given culture and readiness, ticks once and
        // reports whether it stayed active.
        Func<string, bool, bool, bool> shown = (culture, ready, showWithInternet) =>
        {
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            PluginManager.IsPluginManagerReady = ready;
            var element = Make<ShowWithInternetReady>("element");
            element.showWithInternetReady = showWithInternet;
            Engine.Tick();
            return element.gameObject.activeSelf;
        };
        var old = CultureInfo.CurrentCulture;
        try
        {
            // In de-DE with plugins ready, only the internet-dependent element shows, and it hides
            // when plugins are not ready. In en-US it is the other way round.
            Assert.True(shown("de-DE", true, true));
            Assert.False(shown("de-DE", true, false));
            Assert.False(shown("de-DE", false, true));
            Assert.False(shown("en-US", true, true));
            Assert.True(shown("en-US", true, false));
        }
        finally
        {
            // Culture and plugin readiness are static, so both are restored.
            CultureInfo.CurrentCulture = old;
            PluginManager.IsPluginManagerReady = false;
        }
    }

    [Fact]
    public void RemoteValueElementFollowsTheParameterOnRefresh()
    {
        var element = Make<ShowElementWithRemoteParameterValue>("element", null, false);
        element.paramName = RemoteParamName.FORCE_FREEROAM_UNLOCK;
        element.targetValue = "true";
        element.stateWithValue = true;
        element.gameObject.SetActive(true);
        // Without the parameter, the element deactivates itself as soon as it is activated.
        Assert.False(element.gameObject.activeSelf);

        // Setting remote parameters updates the element at once, without a tick: the matching
        // value shows it, and an empty set hides it again.
        PluginManagerUtil.SetRemoteParameters(new Dictionary<RemoteParamName, string> { { RemoteParamName.FORCE_FREEROAM_UNLOCK, "true" } });
        Assert.True(element.gameObject.activeSelf);
        PluginManagerUtil.SetRemoteParameters(new Dictionary<RemoteParamName, string>());
        Assert.False(element.gameObject.activeSelf);
    }
}
