/*
 * Recorded state for the car wash controller: a preallocated array of records sized by the
 * constructor, plus a change history of wash states.
 */
using UnityEngine;

public class CarWashControllerState : IObjectState
{
    public CarWashControllerRecord[] records;
    public CarWashControllerState(int recordsBufferSize)
    {
        records = new CarWashControllerRecord[recordsBufferSize];
        for (int i = 0; i < recordsBufferSize; i++)
        {
            records[i] = new CarWashControllerRecord();
        }
    }

    public ValueChangeTracker<CarWash.CarWashState> carWashStateChanges;
}
