using System;

namespace Garage
{
    /// <summary>
    /// The garage's vehicles, one for each vehicle type, and the one the garage config chose.
    /// </summary>
    public class GarageVehiclesList
    {
        static GarageVehiclesList instance;

        readonly GarageVehicle[] vehicles;

        GarageVehiclesList()
        {
            vehicles = Array.ConvertAll((VehicleType[])Enum.GetValues(typeof(VehicleType)), type => new GarageVehicle { vehicleType = type });
        }

        public static GarageVehiclesList Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GarageVehiclesList();
                }
                return instance;
            }
        }

        /// <summary>The vehicle of the chosen type, or null while none is chosen.</summary>
        public GarageVehicle CurrentGarageVehicle
        {
            get { return Array.Find(vehicles, v => v.vehicleType == GarageConfigDataManager.Instance.Config.currentVehicleType); }
        }
    }
}
