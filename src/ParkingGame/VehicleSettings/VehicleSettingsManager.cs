/*
 * Builds one manager lazily through Instance, which parses the VehicleSettings text resource as a
 * JSON map from vehicle type to settings, and serves the entry for the current level's vehicle
 * type. A type missing from the map gets default settings, which are stored so later reads return
 * that same object.
 */
using System.Collections.Generic;
using System.Text.Json;
using ParkingGame.GameConfiguration;
using Settings;
using UnityEngine;

namespace ParkingGame.VehicleSettings
{
    /// <summary>
    /// The settings of each vehicle type, from Resources/VehicleSettings; a type left out there
    /// gets the defaults.
    /// </summary>
    public class VehicleSettingsManager
    {
        static VehicleSettingsManager instance;

        readonly Dictionary<VehicleType, VehicleSettings> settings;

        VehicleSettingsManager()
        {
            // Parsed once, on first Instance access; a missing resource fails here when .text is
            // read.
            settings = JsonSerializer.Deserialize<Dictionary<VehicleType, VehicleSettings>>(
                Resources.Load<TextAsset>("VehicleSettings").text, GameConfigDataManager.JsonOptions);
        }

        public static VehicleSettingsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new VehicleSettingsManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The settings of the level's vehicle type.
        /// </summary>
        public VehicleSettings CurrentVehicleSettings
        {
            get
            {
                VehicleType vehicleType = GameSettings.Instance.levelSettings.VehicleType;
                VehicleSettings current;
                if (!settings.TryGetValue(vehicleType, out current))
                {
                    // Storing it means changes made to the returned object persist for that type.
                    settings[vehicleType] = current = new VehicleSettings();
                }
                return current;
            }
        }
    }
}
