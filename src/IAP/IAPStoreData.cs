/*
 * A static map from vehicle types to the store item IDs that unlock them.
 */
using System.Collections.Generic;

namespace IAP
{
    /// <summary>
    /// Which store item unlocks each vehicle; Car0 is free and has none.
    /// </summary>
    public static class IAPStoreData
    {
        /// <summary>
        /// A vehicle type not listed here has no item. Indexing the map with it throws
        /// KeyNotFoundException, while TryGetValue returns false. Readonly fixes only the
        /// reference; entries can still be changed.
        /// </summary>
        public static readonly Dictionary<VehicleType, IAPItemID> vehiclesToIAPsMap = new Dictionary<VehicleType, IAPItemID>
        {
            { VehicleType.Car1, IAPItemID.iap_car1 },
            { VehicleType.Car2, IAPItemID.iap_car2 },
            { VehicleType.Car3, IAPItemID.iap_car3 },
            { VehicleType.Car4, IAPItemID.iap_car4 },
            { VehicleType.Car5, IAPItemID.iap_car5 },
            { VehicleType.Car6, IAPItemID.iap_car6 },
            { VehicleType.Car7, IAPItemID.iap_car7 },
            { VehicleType.Car8, IAPItemID.iap_car8 },
            { VehicleType.Car9, IAPItemID.iap_car9 }
        };
    }
}
