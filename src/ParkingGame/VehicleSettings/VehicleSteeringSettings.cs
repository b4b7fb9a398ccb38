/*
 * Steering options held in each vehicle type's settings.
 */
namespace ParkingGame.VehicleSettings
{
    public class VehicleSteeringSettings
    {
        public float SteerTimeDeviation;
        public bool ManualReverse;
    }
}
