/*
 * Checks how quality presets and shader swaps are chosen for a device. Helpers fake the device
 * model and graphics API, start from quality level 5 and tier 3, then build ChangeQualitySettings
 * or ChangeShadersOnTargetPerformance inactive, fill their tables and activate them. Quality is
 * applied once ApplicationInitialization reports initialized, and a device-type entry wins over a
 * performance-class entry. Shader rows swap materials after a level has loaded, or at once in a
 * menu scene, and keep each swapped material's original key.
 */
using ParkingGame.Gameplay;
using Performance;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;
using ClassPreset = ChangeQualitySettings.QualityClassChange;
using DevicePreset = ChangeQualitySettings.QualityDeviceChange;
using Row = ChangeShadersOnTargetPerformance.ShaderQualityCahnge;

public class PerformanceTests : TestScene
{
    static void SetInitialized(bool value)
    {
        // IsInitialized is a static property with a non-public setter, reached through reflection
        // with GetSetMethod(true).
        typeof(ApplicationInitialization).GetProperty("IsInitialized").GetSetMethod(true).Invoke(null, new object[] { value });
    }

    static void SetDevice(string model, string graphics)
    {
        SystemInfo.deviceModel = model;
        SystemInfo.graphicsDeviceVersion = graphics;
        // Level 5 and tier 3 are the starting values each test compares against.
        QualitySettings.SetQualityLevel(5);
        Graphics.activeTier = GraphicsTier.Tier3;
    }

    static void Quality(ClassPreset[] classes, params DevicePreset[] devices)
    {
        var quality = Make<ChangeQualitySettings>("quality", null, false);
        quality.qualityClass = classes;
        quality.qualityDevices = devices;
        quality.gameObject.SetActive(true);
    }

    static ClassPreset ByClass(DevicePerformanceClass performanceClass, string preset)
    {
        return new ClassPreset { devicePerformance = performanceClass, qualitySettingName = preset };
    }

    static DevicePreset ByDevice(iOSDeviceType device, string preset)
    {
        return new DevicePreset { deviceType = device, qualitySettingName = preset };
    }

    static ChangeShadersOnTargetPerformance Shaders(params Row[] rows)
    {
        var changer = Make<ChangeShadersOnTargetPerformance>("shaders", null, false);
        changer.shaderQualityChange = rows;
        changer.gameObject.SetActive(true);
        return changer;
    }

    /// <summary>
    /// Builds one row with a single class pair, plus a device pair only when byDevice is given;
    /// otherwise the device pairs are an empty array.
    /// </summary>
    static Row ShaderRow(string baseShader, ChangeShadersOnTargetPerformance.StandardShaderMode mode, DevicePerformanceClass performanceClass, Shader byClass, iOSDeviceType device = iOSDeviceType.Unknown, Shader byDevice = null)
    {
        return new Row
        {
            baseShader = Shader.Find(baseShader),
            mode = mode,
            shaderQualityPair = new[] { new ChangeShadersOnTargetPerformance.ShaderQualityPair { devicePerformance = performanceClass, changeToShader = byClass } },
            shaderDeviceTypePair = byDevice == null ? new ChangeShadersOnTargetPerformance.ShaderDeviceTypePair[0]
                : new[] { new ChangeShadersOnTargetPerformance.ShaderDeviceTypePair { deviceType = device, changeToShader = byDevice } }
        };
    }

    [Fact]
    public void QualityPresetIsAppliedOnceInitializedAndTierLowered()
    {
        SetInitialized(false);
        SetDevice("iPhone7,1", "Metal");
        Quality(new[] { ByClass(DevicePerformanceClass.LOW, "Fast") });
        // Before initialization the level stays at 5.
        Assert.Equal(5, QualitySettings.GetQualityLevel());

        Make<ApplicationInitialization>("init");
        Engine.Tick();
        // Once the initializer exists, one tick applies Fast, giving level 1 with the tier lowered
        // to 1.
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(GraphicsTier.Tier1, Graphics.activeTier);

        // An iPhone6plus entry matches iPhone7,1 and overrides the LOW class entry: Good gives
        // level 3.
        Quality(new[] { ByClass(DevicePerformanceClass.LOW, "Fast") }, ByDevice(iOSDeviceType.iPhone6plus, "Good"));
        Assert.Equal(3, QualitySettings.GetQualityLevel());
    }

    /// <summary>
    /// Desktop goes by graphics API: ES 2.0 picks Fastest (0) and ES 3.1 picks Simple (2), while
    /// Vulkan matches no listed class and keeps 5. iPad6,7 takes its iPadPro entry Beautiful (4)
    /// with tier 1. iPhone7,2's entry names no existing preset, so level 5 and tier 3 stay.
    /// </summary>
    [Theory]
    [InlineData("Desktop", "OpenGL ES 2.0", 0, GraphicsTier.Tier3)]
    [InlineData("Desktop", "OpenGL ES 3.1", 2, GraphicsTier.Tier3)]
    [InlineData("Desktop", "Vulkan", 5, GraphicsTier.Tier3)]
    [InlineData("iPad6,7", "Metal", 4, GraphicsTier.Tier1)]
    [InlineData("iPhone7,2", "Metal", 5, GraphicsTier.Tier3)]
    public void QualityTakesTheDeviceEntryFirstThenTheClassEntry(string model, string graphics, int level, GraphicsTier tier)
    {
        SetInitialized(true);
        SetDevice(model, graphics);
        Quality(new[] { ByClass(DevicePerformanceClass.LOW, "Fastest"), ByClass(DevicePerformanceClass.MEDIUM, "Simple") },
            ByDevice(iOSDeviceType.iPadPro, "Beautiful"), ByDevice(iOSDeviceType.iPhone6, "No such preset"));

        Assert.Equal(level, QualitySettings.GetQualityLevel());
        Assert.Equal(tier, Graphics.activeTier);
    }

    [Fact]
    public void ShadersAreSwappedOnLevelLoadedKeepingTheOriginalKey()
    {
        SetInitialized(true);
        SetDevice("Desktop", "OpenGL ES 3.0");
        var standard = Shader.Find("Standard");
        var mobileFade = Shader.Find("Mobile/Fade");
        var fade = new Material(standard);
        // Standard's _Mode 2 is Fade and 3 is Transparent, matching the two rows below; the opaque
        // material keeps the default.
        fade.SetFloat("_Mode", 2);
        var opaque = new Material(standard);
        var clear = new Material(standard);
        clear.SetFloat("_Mode", 3);
        Make<MeshRenderer>("mesh").sharedMaterials = new[] { fade, opaque, clear };
        Make<Vehicle>("car");
        var game = Make<GameManager>("game");
        var changer = Shaders(ShaderRow("Standard", ChangeShadersOnTargetPerformance.StandardShaderMode.Fade, DevicePerformanceClass.MEDIUM, mobileFade),
            ShaderRow("Standard", ChangeShadersOnTargetPerformance.StandardShaderMode.Transparent, DevicePerformanceClass.MEDIUM, Shader.Find("Standard (Specular setup)")));
        // Nothing is swapped before the level has loaded.
        Assert.Same(standard, fade.shader);

        Engine.Tick();
        Engine.Tick();
        // After two ticks the level is loaded: the Fade material gets Mobile/Fade, the opaque one
        // keeps Standard, and the Transparent one ends at render queue 3000.
        Assert.True(game.IsLevelLoaded);
        Assert.Same(mobileFade, fade.shader);
        Assert.Same(standard, opaque.shader);
        Assert.Equal(3000, clear.renderQueue);

        game.RestartGame();
        Engine.Tick();
        Engine.Tick();
        // After a restart, the swapped material stays listed under its original key,
        // Standard_Fade, and keeps Mobile/Fade.
        Assert.Equal("Standard_Fade", changer.gameObjectsBaseShaderList[fade]);
        Assert.Same(mobileFade, fade.shader);
    }

    [Fact]
    public void MenuSceneSwapsShadersAtOnceByDeviceTypeFirstAndNotOnceDestroyed()
    {
        SetInitialized(true);
        SetDevice("iPad6,7", "Metal");
        var material = new Material(Shader.Find("Test/Legacy"));
        SceneManager.RegisterScene("menu", () =>
        {
            Make<MeshRenderer>("mesh").sharedMaterials = new[] { material };
            Shaders(ShaderRow("Test/Legacy", ChangeShadersOnTargetPerformance.StandardShaderMode.Opaque,
                DevicePerformanceClass.HIGH, Shader.Find("Test/High"), iOSDeviceType.iPadPro, Shader.Find("Test/Pro")));
        });
        SceneManager.LoadScene("menu");
        // In the menu scene the swap happens on the load itself, and the iPadPro device pair wins
        // over the HIGH class pair.
        Engine.Tick();
        Assert.Same(Shader.Find("Test/Pro"), material.shader);

        // The next load destroys the changer, which no longer hears it.
        SceneManager.RegisterScene("menu", () => Make<MeshRenderer>("mesh").sharedMaterials = new[] { material });
        // Resetting to Test/Legacy means an unchanged shader after the next load shows that no
        // swap ran.
        material.shader = Shader.Find("Test/Legacy");
        SceneManager.LoadScene("menu");
        Engine.Tick();
        Assert.Same(Shader.Find("Test/Legacy"), material.shader);
    }
}
