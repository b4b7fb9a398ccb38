using System;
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
