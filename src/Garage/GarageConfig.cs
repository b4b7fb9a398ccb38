using System;

namespace Garage
{
    /// <summary>
    /// The garage's choice: the vehicle type shown and played, unset as (VehicleType)(-1) until
    /// one is chosen.
    /// </summary>
    public class GarageConfig
    {
        public VehicleType currentVehicleType = (VehicleType)(-1);

        public event Action<VehicleType> CurrentGarageVehicleTypeChanged;

        /// <summary>Chooses a vehicle type; choosing another one than before tells listeners.</summary>
        public void SelectVehicle(VehicleType vehicleType)
        {
            if (vehicleType == currentVehicleType)
            {
                return;
            }
            currentVehicleType = vehicleType;
            if (CurrentGarageVehicleTypeChanged != null)
            {
                CurrentGarageVehicleTypeChanged(vehicleType);
            }
        }
    }
}
