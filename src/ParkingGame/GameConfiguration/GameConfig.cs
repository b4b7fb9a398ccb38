/*
 * Looks up custom parameters in per-mode config keyed by the GameMode name, either at mode level
 * or under a named level. JSON values are read into plain objects. Both lookups return false with
 * a null value when the mode, level or key is missing, or when the value is neither a string nor a
 * number.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace ParkingGame.GameConfiguration
{
    /// <summary>
    /// The config of every game mode, by mode name.
    /// </summary>
    public class GameConfig
    {
        public Dictionary<string, ModeConfig> Modes = new Dictionary<string, ModeConfig>();

        public bool TryGetCustomParameter(GameMode mode, SimpleConfigurationParameters parameter, out object value)
        {
            ModeConfig modeConfig;
            value = null;
            return Modes.TryGetValue(mode.ToString(), out modeConfig) &&
                   TryRead(modeConfig.Parameters, parameter.ToString(), out value);
        }

        public bool TryGetCustomParameter(GameMode mode, string levelName, string key, out object value)
        {
            ModeConfig modeConfig;
            ModeLevelConfig levelConfig;
            value = null;
            return Modes.TryGetValue(mode.ToString(), out modeConfig) && modeConfig.LevelsConfig != null &&
                   modeConfig.LevelsConfig.TryGetValue(levelName, out levelConfig) &&
                   TryRead(levelConfig.Parameters, key, out value);
        }

        /// <summary>
        /// A string reads as string, a whole number as int and any other number as float.
        /// </summary>
        static bool TryRead(Dictionary<string, JsonElement> parameters, string key, out object value)
        {
            JsonElement element;
            value = null;
            if (parameters == null || !parameters.TryGetValue(key, out element))
            {
                return false;
            }
            if (element.ValueKind == JsonValueKind.String)
            {
                value = element.GetString();
            }
            else if (element.ValueKind == JsonValueKind.Number)
            {
                int whole;
                // A number that fits in int and is written without a dot, such as 42, becomes int.
                // 42.0, 42.5 or a whole number too large for int becomes float.
                value = element.TryGetInt32(out whole) && !element.GetRawText().Contains(".") ? (object)whole : (float)element.GetDouble();
            }
            // Booleans, null, arrays and objects leave value null, so a key of those kinds still
            // reports false.
            return value != null;
        }
    }
}
