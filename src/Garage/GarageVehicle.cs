namespace Garage
{
    /// <summary>
    /// One vehicle of the garage.
    /// </summary>
    public class GarageVehicle
    {
        public VehicleType vehicleType;
    }
}
