/*
 * Tests the HUD sign icons that zone triggers show, the round trip of a zone's element parameters,
 * and the loading comic window. The helpers build each object directly and fake physics by sending
 * OnTriggerEnter and OnTriggerExit with SendMessage. Visibility is read from the icon's layer (GUI
 * or GUIInvisible), its alpha and its local x. For the comic, RestartWithComic waits until the
 * comic has registered and then restarts the game, which opens the window. The comic tests then
 * follow its tiles, the skip and close buttons, and how they line up with the level load.
 */
using System.Linq;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class SignsAndComicTests : TestScene
{
    /// <summary>
    /// Layer indices used to tell a shown icon from a hidden one.
    /// </summary>
    static readonly int Gui = LayerMask.NameToLayer("GUI");
    static readonly int Hidden = LayerMask.NameToLayer("GUIInvisible");

    /// <summary>The HUD's sign row: one 50-wide icon with a fade per sign.</summary>
    static SignIcon[] MakeSignRow(params Signs[] signs)
    {
        var manager = Make<SignManager>("SignIcons");
        // One SignIcon per sign, under the manager, each with a 50-wide exSprite and a Fade
        // animation. The row layout asserted later is computed from these icons.
        manager.icons = signs.Select(s =>
        {
            var icon = Make<SignIcon>(s.ToString(), manager.transform);
            icon.sign = s;
            icon.gameObject.AddComponent<exSprite>().width = 50;
            icon.gameObject.AddComponent<GameObjectAnimation>().data = new[] { new AnimationData { type = AnimationData.AnimationType.Fade } };
            return icon;
        }).ToArray();
        return manager.icons;
    }

    static SignTrigger MakeZone(Signs sign, bool once = false)
    {
        var zone = Make<SignTrigger>("zone " + sign);
        zone.trigger = Make<TriggerObject>("trigger", zone.transform);
        zone.sign = sign;
        // A 0.5 s fade, so the tests wait 0.6 s with Engine.Run to get past it.
        zone.fadingTime = 0.5f;
        zone.playOnlyOnce = once;
        return zone;
    }

    /// <summary>The game's manager with a vehicle to load.</summary>
    static GameManager MakeGame()
    {
        Make<Vehicle>("vehicle");
        return Make<GameManager>("game");
    }

    static Collider MakeCollider(string layer)
    {
        var collider = Make<BoxCollider>(layer);
        // The GameObject is named after its layer and placed on it. The zone reacts to the
        // "Vehicle" layer and ignores "Default", as the wall check shows.
        collider.gameObject.layer = LayerMask.NameToLayer(layer);
        return collider;
    }

    static void Send(SignTrigger zone, string message, Collider collider)
    {
        // Sending the message to the trigger object stands in for a physics trigger callback.
        zone.trigger.gameObject.SendMessage(message, collider);
    }

    [Fact]
    public void VehicleInZoneShowsItsSignInACentredRowAndLeavingHidesIt()
    {
        var icons = MakeSignRow(Signs.Stop, Signs.NoEntry);
        var stop = MakeZone(Signs.Stop);
        var noEntry = MakeZone(Signs.NoEntry);
        var car = MakeCollider("Vehicle");
        Engine.Tick();
        // After one tick, and before any zone is entered, the icon is hidden.
        Assert.Equal(Hidden, icons[0].gameObject.layer);

        Send(stop, "OnTriggerEnter", car);
        Engine.Run(0.6f);
        Assert.Equal(Gui, icons[0].gameObject.layer);
        Assert.Equal(1, icons[0].icon.color.a, 3);
        Assert.Equal(0, icons[0].transform.localPosition.x, 3);

        Send(noEntry, "OnTriggerEnter", car);
        // With two icons shown, the row stays centred: the first moves to -75 and the second to
        // +75.
        Assert.Equal(-75, icons[0].transform.localPosition.x, 3);
        Assert.Equal(75, icons[1].transform.localPosition.x, 3);

        // Leaving re-centres the remaining icon at once. The leaving icon stays on the GUI layer
        // until its fade ends, and is then transparent and hidden.
        Send(stop, "OnTriggerExit", car);
        Assert.Equal(0, icons[1].transform.localPosition.x, 3);
        Assert.Equal(Gui, icons[0].gameObject.layer);
        Engine.Run(0.6f);
        Assert.Equal(0, icons[0].icon.color.a, 3);
        Assert.Equal(Hidden, icons[0].gameObject.layer);
    }

    [Fact]
    public void ZoneCountsVehicleCollidersAndPlayOnceWaitsForRestart()
    {
        var game = MakeGame();
        var icon = MakeSignRow(Signs.Stop)[0];
        var zone = MakeZone(Signs.Stop, true);
        Collider front = MakeCollider("Vehicle"), back = MakeCollider("Vehicle"), wall = MakeCollider("Default");
        Engine.Tick();

        // A collider on the Default layer does not trigger the zone.
        Send(zone, "OnTriggerEnter", wall);
        Assert.Equal(Hidden, icon.gameObject.layer);
        Send(zone, "OnTriggerEnter", front);
        // The zone counts vehicle colliders. With back still inside, front leaving keeps the sign
        // shown until back also leaves.
        Send(zone, "OnTriggerEnter", back);
        Send(zone, "OnTriggerExit", front);
        Engine.Run(0.6f);
        Assert.Equal(Gui, icon.gameObject.layer);
        Send(zone, "OnTriggerExit", back);
        Engine.Run(0.6f);
        Assert.Equal(Hidden, icon.gameObject.layer);

        // playOnlyOnce keeps the sign hidden on a second entry.
        Send(zone, "OnTriggerEnter", front);
        Assert.Equal(Hidden, icon.gameObject.layer);

        game.RestartGame();
        // Front is still inside from the entry before the restart. It exits and enters again, and
        // the sign shows once more.
        Send(zone, "OnTriggerExit", front);
        Send(zone, "OnTriggerEnter", front);
        Engine.Run(0.6f);
        Assert.Equal(Gui, icon.gameObject.layer);

        game.RestartGame();
        // A restart resets the icon's alpha to 0 at once, and a new entry starts the fade
        // animation again.
        Assert.Equal(0, icon.icon.color.a);
        Send(zone, "OnTriggerEnter", front);
        Assert.True(icon.GetComponent<GameObjectAnimation>().IsPlaying);
    }

    [Fact]
    public void ZonePlacementAndSettingsRoundTripThroughElementParameters()
    {
        var zone = MakeZone(Signs.NoParking);
        zone.transform.position = new Vector3(10, 0, 0);
        zone.transform.rotation = Quaternion.Euler(0, 90, 0);
        Transform trigger = zone.trigger.transform;
        trigger.localPosition = new Vector3(1, 2, 3);
        trigger.localRotation = Quaternion.Euler(0, 30, 0);
        trigger.localScale = new Vector3(2, 1, 4);
        // The world position is captured here and compared within 1e-4 after the load. It depends
        // on the zone's own offset and 90° turn as well as the trigger's local values.
        Vector3 position = trigger.position;

        var parameters = zone.SaveElementParameters();
        trigger.localPosition = trigger.localScale = Vector3.one;
        trigger.localRotation = Quaternion.identity;
        zone.sign = Signs.Stop;
        zone.fadingTime = 3;
        zone.playOnlyOnce = true;
        // Every field is changed after saving, so each restored value below has to come from the
        // parameters.
        zone.LoadElementParameters(parameters);

        Assert.True(Vector3.Distance(position, trigger.position) < 1e-4f);
        Assert.Equal(30, trigger.localRotation.eulerAngles.y, 3);
        Assert.Equal(new Vector3(2, 1, 4), trigger.localScale);
        Assert.Equal(Signs.NoParking, zone.sign);
        Assert.Equal(0.5f, zone.fadingTime);
        Assert.False(zone.playOnlyOnce);

        // With the "playOnce" key removed, the load leaves playOnlyOnce at the true set earlier. A
        // missing key keeps the current value.
        parameters.Remove("playOnce");
        zone.LoadElementParameters(parameters);
        Assert.True(zone.playOnlyOnce);
    }

    /// <summary>The loading HUD: a GUI camera, the comic window with its manager and tile
    /// prefab, and the skip and close buttons beside it; a comic with that many tiles is
    /// registered in Resources when asked. The window is open until a load closes it.</summary>
    static AnimationManager MakeLoadingHud(int comicTiles)
    {
        var hud = new GameObject("hud").transform;
        var camera = Make<Camera>("gui camera", hud);
        camera.orthographic = true;
        var manager = Make<MenuWindow>("comic window", hud).gameObject.AddComponent<AnimationManager>();
        manager.GUICamera = camera;
        var tile = new GameObject("tile");
        tile.AddComponent<exSprite>();
        tile.AddComponent<GameObjectAnimation>().data = new[] { new AnimationData { type = AnimationData.AnimationType.Move } };
        // The tile prefab is registered under an asset path and also assigned directly to the
        // manager.
        Engine.RegisterAsset("2D/Comics/tile", tile);
        manager.animationTilePrefab = tile;
        Make<BoxCollider>("skip", hud).gameObject.AddComponent<SkipAnimationButton>();
        var close = Make<BoxCollider>("close", hud).gameObject.AddComponent<EndAnimationButton>();
        close.buttonGraphics = new GameObject("close graphics");
        // With 0 tiles, no comic is built, and the HUD serves only the fade.
        if (comicTiles > 0)
        {
            var atlas = new exAtlas { elements = new exAtlas.Element[comicTiles] };
            // Each tile is a 64 × 48 atlas element.
            for (int i = 0; i < comicTiles; i++) atlas.elements[i] = new exAtlas.Element { width = 64, height = 48 };
            Engine.RegisterAsset("2D/Comics/intro", atlas);
            var comic = Make<LevelAnimation>("comic");
            comic.comicAtlasPath = "2D/Comics/intro";
            // Tiles start one second apart, as the assertions on tiles 1 and 2 show.
            comic.tileAnimationTime = 1;
        }
        return manager;
    }

    static GameObjectAnimation[] Tiles(AnimationManager manager)
    {
        // Passing true also counts tiles under inactive objects.
        return manager.GetComponentsInChildren<GameObjectAnimation>(true);
    }

    /// <summary>A game with a three-tile comic, restarted once the comic has registered.</summary>
    static AnimationManager RestartWithComic(out GameManager game)
    {
        game = MakeGame();
        var manager = MakeLoadingHud(3);
        // The comic registers between 0.9 s and 1 s. The window stays inactive until the restart
        // opens it.
        Engine.Run(0.9f);
        Assert.False(manager.IsAnimationRegistered);
        Engine.Run(0.1f);
        Assert.True(manager.IsAnimationRegistered);
        Assert.False(manager.gameObject.activeSelf);
        game.RestartGame();
        return manager;
    }

    [Fact]
    public void ComicPlaysTileByTileSkipsToTheEndAndClosesOnceTheLevelHasLoaded()
    {
        var manager = RestartWithComic(out var game);
        var skip = Object.FindObjectOfType<SkipAnimationButton>();
        var close = Object.FindObjectOfType<EndAnimationButton>();
        int closed = 0;
        manager.AnimationWindowClosed += () => closed++;
        Assert.True(manager.gameObject.activeSelf);
        var tiles = Tiles(manager);
        Assert.Equal(3, tiles.Length);
        // The first tile's sprite is expected at scale 0.75.
        Assert.Equal(0.75f, tiles[0].GetComponent<exSprite>().scale.x, 3);
        Engine.Tick();
        Assert.True(tiles[0].IsPlaying);
        Assert.False(tiles[1].IsPlaying);
        // About a second after the first tile starts, the second is playing and the third is not
        // yet.
        Engine.Run(1.05f);
        Assert.True(tiles[1].IsPlaying);
        Assert.False(tiles[2].IsPlaying);
        Assert.True(skip.GetComponent<Collider>().enabled);
        Assert.False(close.GetComponent<Collider>().enabled);
        // The level does not load while the comic plays.
        Assert.False(game.IsLevelLoaded);

        // Skip moves each tile to its end position, x = (i − 1) · 80/27 and z = -9.55. For i = 0
        // that is x ≈ -2.963, for i = 1 x = 0, and for i = 2 x ≈ 2.963.
        skip.HandleColliderTouchUp(new ObserverTouch());
        for (int i = 0; i < 3; i++)
        {
            Assert.True(Vector3.Distance(new Vector3((i - 1) * 80f / 27, 0, -9.55f), tiles[i].transform.localPosition) < 1e-4f);
        }
        Assert.False(skip.GetComponent<Collider>().enabled);
        // Two ticks after the skip the level has loaded, and only then are the close button's
        // collider and graphics enabled.
        Engine.Tick();
        Engine.Tick();
        Assert.True(game.IsLevelLoaded);
        Assert.True(close.GetComponent<Collider>().enabled);
        Assert.True(close.buttonGraphics.activeSelf);

        // Close hides the window on the next tick, removes every tile and raises
        // AnimationWindowClosed once.
        close.HandleColliderTouchUp(new ObserverTouch());
        Engine.Tick();
        Assert.False(manager.gameObject.activeSelf);
        Assert.Empty(Tiles(manager));
        Assert.Equal(1, closed);
    }

    [Fact]
    public void ComicLeftToRunToItsEndIsFollowedByTheLevelLoad()
    {
        var manager = RestartWithComic(out var game);
        var close = Object.FindObjectOfType<EndAnimationButton>();
        // This starts as true, so the assertion fails if AnimationEnded never fires or fires after
        // the load.
        bool loadedAtEnd = true;
        manager.AnimationEnded += () => loadedAtEnd = game.IsLevelLoaded;
        // The loop ticks until the comic has played through and unregistered.
        while (manager.IsAnimationRegistered)
        {
            Engine.Tick();
        }
        Assert.False(loadedAtEnd);
        Engine.Tick();
        Engine.Tick();
        Assert.True(game.IsLevelLoaded);
        Assert.True(close.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void LevelFromTheMenuFadesInTheGameSceneUntilTheLevelHasLoaded()
    {
        AnimationManager manager = null;
        int ended = 0;
        // The callback builds the game and a second HUD when the game scene loads. The HUD made
        // just below belongs to the starting scene.
        SceneManager.RegisterScene(UnitySceneManager.GameSceneName, () =>
        {
            MakeGame();
            manager = MakeLoadingHud(0);
            manager.FadeOutEnded += () => ended++;
        });
        MakeLoadingHud(0);
        LevelLoader.LoadLevel(UnitySceneManager.GameSceneName);
        Engine.Tick();
        // One tick after the load, the new scene's window is open and fading.
        Assert.True(manager.gameObject.activeSelf && manager.IsFadeRunning);
        Engine.Run(1);
        Assert.True(GameManager.Instance.IsLevelLoaded);
        // About a second later the level is loaded, the window is closed, the fade is over and
        // FadeOutEnded has fired once.
        Assert.False(manager.gameObject.activeSelf || manager.IsFadeRunning);
        Assert.Equal(1, ended);
    }

    [Fact]
    public void OneTileComicSitsInTheMiddleBlocksFadesAndIsPlayedOnlyOnce()
    {
        MakeGame();
        var manager = MakeLoadingHud(1);
        Engine.Run(1);

        manager.PlayAnimation();
        // A fade requested while the comic plays does not start.
        manager.PlayFadout(0);
        Assert.False(manager.IsFadeRunning);
        Engine.Run(1.1f);
        // A single tile ends at the centre, x = 0.
        Assert.Equal(new Vector3(0, 0, -9.55f), Tiles(manager)[0].transform.localPosition);
        Assert.False(manager.IsAnimationRegistered);

        // A comic plays only once, so this call runs the fade instead.
        manager.PlayAnimation();
        Assert.True(manager.IsFadeRunning);
    }
}
