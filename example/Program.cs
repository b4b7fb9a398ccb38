/*
 * The start: plays one tow level through the engine stand-in. The program does the engine's part
 * (builds the game scene when it loads, ticks frames, moves bodies by their velocity and sends
 * trigger messages) and the player's (throttle and brakes, taps on the tow button), and prints
 * what the game does. It exits 0 only when the level finishes with Success.
 */
using System;
using System.Collections.Generic;
using ParkingGame.Gameplay;
using ParkingGame.Levels;
using Settings;
using UnityEngine;

public static class Program
{
    const float FrameTime = 1f / 60f;

    static Vehicle cab;
    static Collider cabCollider;
    static readonly HashSet<Collider> triggersEntered = new HashSet<Collider>();

    public static int Main()
    {
        TowLevelScene.RegisterPrefabs();
        UnityEngine.SceneManagement.SceneManager.RegisterScene(UnitySceneManager.GameSceneName, TowLevelScene.Build);

        // As the menu starts a level: the level settings, then the game scene.
        GameSettings.Instance.levelSettings.GameMode = GameMode.Template;
        GameSettings.Instance.levelSettings.LevelName = "level01";
        LevelLoader.LoadLevel(UnitySceneManager.GameSceneName);
        if (!WaitFor(() => GameManager.Instance != null && GameManager.Instance.IsLevelLoaded, 5))
        {
            return Fail("the level did not load");
        }

        GameManager manager = GameManager.Instance;
        Console.WriteLine("Level loaded: " + GameSettings.Instance.levelSettings.LevelName + " (" + GameSettings.Instance.levelSettings.VehicleType + ")");
        manager.GameFinished += () => Console.WriteLine("Level finished: " + manager.GameResult);
        foreach (ExtendableCheckpoint checkpoint in UnityEngine.Object.FindObjectsOfType<ExtendableCheckpoint>())
        {
            checkpoint.ParkingStarted += reached => Console.WriteLine("Checkpoint reached: " + reached.name);
        }
        TowObject car = UnityEngine.Object.FindObjectOfType<TowObject>();
        car.ObjectHookedUp += () => Console.WriteLine("Car hooked onto the flatbed");
        car.ObjectReleased += () => Console.WriteLine("Car released");
        cab = manager.Vehicle;
        cabCollider = cab.GetComponentInChildren<Collider>();

        DriveTo(TowLevelScene.PickupPosition.z);
        TapTowButton();
        if (!WaitFor(() => car.TowState == TowedObjectState.Hooked && PlayerInput.Instance.IsEnabled, 10))
        {
            return Fail("the car was not hooked");
        }

        DriveTo(TowLevelScene.DropOffPosition.z);
        TapTowButton();
        if (!WaitFor(() => car.TowState == TowedObjectState.Released && PlayerInput.Instance.IsEnabled, 10))
        {
            return Fail("the car was not released");
        }

        DriveTo(TowLevelScene.EndZonePosition.z);
        if (!WaitFor(() => manager.GameState == GameState.Finished, 5))
        {
            return Fail("the level did not finish");
        }
        return manager.GameResult == GameResult.Success ? 0 : 1;
    }

    static int Fail(string why)
    {
        Console.WriteLine("Stopped: " + why);
        return 1;
    }

    /// <summary>The player gives throttle, and brakes in time to stop with the cab at that z.</summary>
    static void DriveTo(float targetZ)
    {
        InputControll throttle = Control("Throttle");
        InputControll brakes = Control("Brakes");
        Rigidbody body = cab.GetComponent<Rigidbody>();
        for (float time = 0; time < 30; time += FrameTime)
        {
            float remaining = targetZ - cab.transform.position.z;
            float speed = body.velocity.z;
            bool stopping = speed * speed / (2 * 5f) >= remaining;
            throttle.Value = stopping ? 0 : 1;
            brakes.Value = stopping ? 1 : 0;
            Frame();
            if (stopping && body.velocity.magnitude < 0.01f)
            {
                break;
            }
        }
        brakes.Value = 0;
        body.velocity = Vector3.zero;
        Frame();
    }

    static InputControll Control(string name)
    {
        foreach (InputControll control in UnityEngine.Object.FindObjectsOfType<InputControll>())
        {
            if (control.name == name)
            {
                return control;
            }
        }
        return null;
    }

    static void TapTowButton()
    {
        Frame();
        if (TowGUIButton.Instance.gameObject.activeSelf)
        {
            TowGUIButton.Instance.HandleColliderTouchUp(new ObserverTouch());
        }
    }

    static bool WaitFor(Func<bool> condition, float seconds)
    {
        for (float time = 0; time < seconds; time += FrameTime)
        {
            if (condition())
            {
                return true;
            }
            Frame();
        }
        return condition();
    }

    /// <summary>
    /// One frame of the engine, then the physics' part: the cab moves by its body's velocity and
    /// drags the flatbed while it is joined; trigger messages go out as the cab enters and leaves
    /// trigger boxes.
    /// </summary>
    static void Frame()
    {
        Engine.Tick(FrameTime);
        if (cab == null)
        {
            return;
        }
        Vector3 step = cab.GetComponent<Rigidbody>().velocity * FrameTime;
        cab.transform.position += step;
        Trailer trailer = GameManager.Instance.Trailer;
        if (trailer != null && trailer.gameObject.activeSelf)
        {
            trailer.transform.position += step;
        }
        foreach (BoxCollider box in UnityEngine.Object.FindObjectsOfType<BoxCollider>())
        {
            if (!box.isTrigger || !box.enabled)
            {
                continue;
            }
            bool inside = new Bounds(box.center, box.size).Contains(box.transform.InverseTransformPoint(cab.transform.position));
            if (inside && triggersEntered.Add(box))
            {
                box.gameObject.SendMessage("OnTriggerEnter", cabCollider);
                cab.gameObject.SendMessage("OnTriggerEnter", box);
            }
            else if (!inside && triggersEntered.Remove(box))
            {
                box.gameObject.SendMessage("OnTriggerExit", cabCollider);
                cab.gameObject.SendMessage("OnTriggerExit", box);
            }
        }
    }
}
