using System;
using UnityEngine;

/// <summary>
/// The currency menus: opens the common one for a vehicle, and tells listeners when a garage
/// vehicle was bought with currency.
/// </summary>
public class CurrencyMenus : MonoBehaviour
{
    static CurrencyMenus instance;

    public MenuWindow commonMenu;

    public static event Action SpecificGarageVehicleBought;

    /// <summary>The vehicle the common menu was last opened for.</summary>
    public VehicleType CommonMenuVehicle { get; private set; }

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    public static void OpenCommon(VehicleType vehicleType)
    {
        if (instance != null)
        {
            instance.CommonMenuVehicle = vehicleType;
            instance.commonMenu.Open();
        }
    }

    /// <summary>Called by the menu when the current garage vehicle was bought with currency.</summary>
    public static void OnSpecificGarageVehicleBought()
    {
        if (SpecificGarageVehicleBought != null)
        {
            SpecificGarageVehicleBought();
        }
    }
}
