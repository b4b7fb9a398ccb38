using System;
using ParkingGame.Gameplay;
using Settings;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of the tests: a fresh engine for each test and a way to build a scene's objects.</summary>
public abstract class TestScene
{
    protected TestScene()
    {
        Engine.Reset();
    }

    /// <summary>A new object with one component, optionally under a parent, optionally inactive
    /// while the caller fills its fields (activate it with SetActive(true)).</summary>
    protected static T Make<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        if (!active) go.SetActive(false);
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>A tow rig: a root with the cab (Vehicle, Rigidbody, renderer) and trailers behind
    /// it (Trailer, Rigidbody, renderer), each one unit long.</summary>
    protected static Vehicle MakeRig(int trailers = 1)
    {
        var rig = new GameObject("Rig").transform;
        var cab = Make<Vehicle>("Cab", rig);
        cab.gameObject.AddComponent<Rigidbody>();
        cab.gameObject.AddComponent<MeshRenderer>();
        for (int i = 0; i < trailers; i++)
        {
            var trailer = Make<Trailer>("Trailer" + i, rig);
            trailer.transform.localPosition = new Vector3(0, 0, -1.5f * (i + 1));
            trailer.gameObject.AddComponent<Rigidbody>();
            trailer.gameObject.AddComponent<MeshRenderer>();
        }
        return cab;
    }

    /// <summary>The scene's GameManager for that level of Template; the level elements made
    /// after it find it in their Awake.</summary>
    protected static GameManager MakeGameManager(string levelName = "level01")
    {
        GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
        GameSettings.Instance.levelSettings.LevelName = levelName;
        return Make<GameManager>("GameManager");
    }

    /// <summary>Ticks the scene until the GameManager has loaded the level.</summary>
    protected static void LoadLevel()
    {
        Engine.Tick();
        Engine.Tick();
    }

    protected static void AssertNear(Vector3 expected, Vector3 actual)
    {
        Assert.True(expected == actual, "expected " + expected + ", got " + actual);
    }

    protected static void SetField(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            if (info != null) { info.SetValue(target, value); return; }
        }
        throw new ArgumentException(field);
    }
}
