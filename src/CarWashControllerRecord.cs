using UnityEngine;

/// <summary>
/// One record of the car wash controller: its pose, its velocity and whether the car was linked to
/// it.
/// </summary>
public class CarWashControllerRecord : IFrameRecord
{
    public bool jointConnected;
    public Vector3 position;
    public Quaternion rotation;
    public Vector3 velocity;

    /// <summary>-1 while the record has never been written.</summary>
    public float FrameTime { get; set; } = -1f;

    public void SetRecordValue(float frameTime, CarWashCarController controller)
    {
        FrameTime = frameTime;
        jointConnected = controller.JointConnected;
        position = controller.transform.position;
        rotation = controller.transform.rotation;
        velocity = controller.GetComponent<Rigidbody>().velocity;
    }
}
