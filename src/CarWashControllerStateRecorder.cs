using ParkingGame.Common;
using UnityEngine;

/// <summary>
/// Records the car wash controller for the GameStateRecorder: its records every recordInterval and
/// each change of its wash state as it happens. A rewind unlinks the car, sets the controller back
/// through ReapplyState, and links the car again where the rewind stops in the wash.
/// </summary>
[RequireComponent(typeof(CarWashCarController))]
public class CarWashControllerStateRecorder : IntervalFrameRecorder<CarWashControllerRecord>
{
    CarWashControllerState controllerState;
    CarWashCarController controller;
    /// <summary>The wash state at the time SetFrame sets.</summary>
    CarWash.CarWashState washState;

    public override IObjectState ObjectState { get { return controllerState; } }

    public override CarWashControllerRecord[] Records { get { return controllerState.records; } }

    protected override void Awake()
    {
        controller = GetComponent<CarWashCarController>();
        base.Awake();
    }

    public override void InitObject(float bufferLengthSeconds)
    {
        base.InitObject(bufferLengthSeconds);
        controllerState = new CarWashControllerState(Mathf.CeilToInt(BufferLengthSeconds / recordInterval));
        controllerState.carWashStateChanges = new ValueChangeTracker<CarWash.CarWashState>(CarWash.CarWashState.Uninitialized);
    }

    public override void Reset()
    {
        base.Reset();
        controllerState.carWashStateChanges.RemoveToTime(0f);
    }

    public override void RecordFrame(float time)
    {
        controllerState.carWashStateChanges.AddChange(time, controller.currentCarWashState);
        base.RecordFrame(time);
    }

    public override void StartRewind(float time)
    {
        base.StartRewind(time);
        controller.StartRewind();
    }

    public override void SetFrame(float time)
    {
        washState = controllerState.carWashStateChanges.GetValue(time);
        base.SetFrame(time);
    }

    public override void StopRewind(float time)
    {
        controller.StopRewind();
        base.StopRewind(time);
    }

    protected override void SetObjectState(CarWashControllerRecord record, CarWashControllerRecord recordNext, float progress)
    {
        controller.ReapplyState(record.jointConnected, washState);
        Vector3 position = record.position;
        Quaternion rotation = record.rotation;
        if (recordNext != null)
        {
            position = Vector3.Lerp(position, recordNext.position, progress);
            rotation = Quaternion.Lerp(rotation, recordNext.rotation, progress);
        }
        transform.position = position;
        transform.rotation = rotation;
        GetComponent<Rigidbody>().velocity = record.velocity;
    }

    protected override void SetRecordValue(float time, ref CarWashControllerRecord record)
    {
        record.SetRecordValue(time, controller);
    }
}
