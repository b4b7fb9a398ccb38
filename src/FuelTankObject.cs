/*
 * Implements a tap-to-fill meter kept as a single instance. SetupTargetValues resets it and starts
 * filling; each FixedUpdate adds an idle amount and CountTap adds a tap amount. The target
 * completes once the value passes DesiredValue. Completion or an early stop raises
 * TapTargetCompleted and deactivates the meter, and a loaded level resets it.
 */
using ParkingGame.Gameplay;
using System;
using UnityEngine;
public class FuelTankObject : MonoBehaviour, ITapObject
{
    public static FuelTankObject Instance;

    float currentValue;
    float currentValueIdleStep = 0.1f;
    float currentValueTapStep = 0.1f;
    float desiredValue = 1;

    public bool isActive;

    public event Action TapTargetCompleted;
    public event Action TapTargetInitiated;

    /// <summary>
    /// Scaled by the physics step like the idle fill. A tap step of 0.01 is stored as 0.3, so with
    /// a step of 0.02 each tap adds 0.006.
    /// </summary>
    public void CountTap()
    {
        currentValue += currentValueTapStep * Time.fixedDeltaTime;
    }

    public float CurrentValue
    {
        get { return currentValue; }
        private set { currentValue = value; }
    }

    public float DesiredValue
    {
        get { return desiredValue; }
        private set { desiredValue = value; }
    }

    public float Progress
    {
        get
        {
            if (CurrentValue > DesiredValue)
            {
                return 1;
            }
            return CurrentValue / DesiredValue;
        }
    }

    /// <summary>
    /// Inputs are scaled by 30 and 7.5. An idle step of 0.01 becomes 0.075 per second, so an
    /// untouched meter with a target of 1 completes after about 13.3 seconds.
    /// </summary>
    public void SetupTargetValues(float tapStepValue, float idleStepValue, float desiredValue)
    {
        CurrentValue = 0;
        currentValueTapStep = tapStepValue * 30;
        currentValueIdleStep = idleStepValue * 7.5f;
        DesiredValue = desiredValue;
        HandleTapTargetInitiated();
    }

    public void EndTappingPrematurely()
    {
        isActive = false;
        HandleTapTargetCompleted();
    }

    private void HandleTapTargetCompleted()
    {
        if (TapTargetCompleted != null)
        {
            TapTargetCompleted();
        }
        isActive = false;
    }

    void HandleTapTargetInitiated()
    {
        isActive = true;

        if (TapTargetInitiated != null)
        {
            TapTargetInitiated();
        }
    }

    /// <summary>
    /// A second instance removes only this component, not its GameObject.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);
    }

    void Start()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.LevelLoaded += Instance_LevelLoaded;
        }
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            currentValue += currentValueIdleStep * Time.fixedDeltaTime;
            // Completion is checked only here, so a tap that passes the target completes on the
            // next physics step. A value exactly equal to the target does not complete.
            if (desiredValue < currentValue)
            {
                HandleTapTargetCompleted();
            }
        }
    }

    void Instance_LevelLoaded()
    {
        isActive = false;
        currentValue = 0f;
    }
}
