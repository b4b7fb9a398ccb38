/*
 * The phases of a level run; Playing begins at the first nonzero throttle.
 */
namespace ParkingGame.Gameplay
{
    public enum GameState
    {
        Loading,
        WaitingForPlayer,
        Playing,
        Finished
    }
}
