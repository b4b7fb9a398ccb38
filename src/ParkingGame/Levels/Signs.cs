namespace ParkingGame.Levels
{
    /// <summary>
    /// The road signs a sign zone can show on the HUD.
    /// </summary>
    public enum Signs
    {
        Stop,
        GiveWay,
        NoEntry,
        NoParking,
        Parking,
        SpeedLimit,
        OneWay,
        Roundabout
    }
}
