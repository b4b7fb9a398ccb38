namespace ParkingGame.Cameras
{
    /// <summary>
    /// The kinds of camera a view is taken with.
    /// </summary>
    public enum CameraType
    {
        Chase,
        Cockpit,
        Static
    }
}
