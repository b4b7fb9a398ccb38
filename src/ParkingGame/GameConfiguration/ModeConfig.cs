using System.Collections.Generic;
using System.Text.Json;

namespace ParkingGame.GameConfiguration
{
    /// <summary>
    /// A game mode's config: its scenery and vehicle, its parameters and its levels' configs; a
    /// value left out reads as not set.
    /// </summary>
    public class ModeConfig
    {
        public string SceneryName;
        public VehicleType VehicleType = (VehicleType)(-1);
        public Dictionary<string, JsonElement> Parameters = new Dictionary<string, JsonElement>();
        public Dictionary<string, ModeLevelConfig> LevelsConfig;
    }
}
