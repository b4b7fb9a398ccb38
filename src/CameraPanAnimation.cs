using ParkingGame.Cameras;
using ParkingGame.Gameplay;

/// <summary>
/// Turns the car camera to the side its type names while a checkpoint step runs, and back to the
/// view it had at the end of the step or on a restart.
/// </summary>
public class CameraPanAnimation
{
    readonly ICheckpointExtension extension;
    readonly CameraPanAnimationType type;
    RelativeCameraPosition previousPosition;
    bool animating;

    public CameraPanAnimation(ICheckpointExtension extension, CameraPanAnimationType type)
    {
        this.extension = extension;
        this.type = type;
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart += EndAnimation;
        }
    }

    public void Animate()
    {
        if (animating || CameraSettingsManager.Instance == null)
        {
            return;
        }
        animating = true;
        previousPosition = CameraSettingsManager.Instance.CarCamera.Position;
        CameraSettingsManager.Instance.SetCameraPosition(type == CameraPanAnimationType.Left ? RelativeCameraPosition.Left : RelativeCameraPosition.Right);
    }

    public void EndAnimation()
    {
        if (animating && CameraSettingsManager.Instance != null)
        {
            CameraSettingsManager.Instance.SetCameraPosition(previousPosition);
        }
        animating = false;
    }

    /// <summary>
    /// Puts the camera back when the step of that extension is reset.
    /// </summary>
    public void ResetState(ICheckpointExtension resetExtension)
    {
        if (resetExtension == extension)
        {
            EndAnimation();
        }
    }

    public void UnregisterFromEvents()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.GameRestart -= EndAnimation;
        }
    }
}
