namespace ParkingGame.Cameras
{
    /// <summary>
    /// The views of the vehicle the car camera can take (CameraTypes.KeyC names the same six).
    /// </summary>
    public enum RelativeCameraPosition
    {
        Back,
        Outside,
        Center,
        Front,
        Right,
        Left
    }
}
