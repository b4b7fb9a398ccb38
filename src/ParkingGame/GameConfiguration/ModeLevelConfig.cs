using System.Collections.Generic;
using System.Text.Json;

namespace ParkingGame.GameConfiguration
{
    /// <summary>
    /// One level's config within a mode; a value left out reads as not set.
    /// </summary>
    public class ModeLevelConfig
    {
        public string SceneryName;
        public VehicleType VehicleType = (VehicleType)(-1);
        public Dictionary<string, JsonElement> Parameters = new Dictionary<string, JsonElement>();
    }
}
