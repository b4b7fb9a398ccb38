/*
 * The states of a towed object, numbered zero to five in the listed order.
 */
namespace ParkingGame.Gameplay
{
    public enum TowedObjectState
    {
        Unitialized,
        Free,
        HookUp,
        Busy,
        Hooked,
        Released
    }
}
