/// <summary>
/// The side the car camera turns to during a checkpoint step.
/// </summary>
public enum CameraPanAnimationType
{
    None,
    Right,
    Left
}
