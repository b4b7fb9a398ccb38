namespace ParkingGame.Gameplay
{
    /// <summary>
    /// A vehicle on water; its steering range is reversed (PlayerInput).
    /// </summary>
    public class Boat : Vehicle
    {
    }
}
