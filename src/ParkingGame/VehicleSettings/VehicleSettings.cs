/*
 * Holds one vehicle type's settings, with default steering settings.
 */
namespace ParkingGame.VehicleSettings
{
    public class VehicleSettings
    {
        public VehicleSteeringSettings SteeringSettings = new VehicleSteeringSettings();
    }
}
