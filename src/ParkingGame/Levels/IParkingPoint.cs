namespace ParkingGame.Levels
{
    /// <summary>
    /// A place the vehicle parks on, scored by precision.
    /// </summary>
    public interface IParkingPoint
    {
        float ParkingPrecision { get; }
        float RequiredPrecision { get; }
        bool IsInFinishZone { get; }
    }
}
