/*
 * Loads the game config once, on first use of Instance, from the GameConfig text asset in
 * Resources. It also holds the config of the mode chosen with LoadGameModeConfig, which stays null
 * until that call or when the config has no entry for that mode.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace ParkingGame.GameConfiguration
{
    /// <summary>
    /// The game config from Resources/GameConfig, and the config of the mode being played.
    /// </summary>
    public class GameConfigDataManager
    {
        static GameConfigDataManager instance;

        /// <summary>
        /// These options are also used for saved scores: fields are read as well as properties, and
        /// enums are written as their names.
        /// </summary>
        public static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            Converters = { new JsonStringEnumConverter() }
        };

        GameConfigDataManager()
        {
            Config = JsonSerializer.Deserialize<GameConfig>(Resources.Load<TextAsset>("GameConfig").text, JsonOptions);
        }

        public static GameConfigDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameConfigDataManager();
                }
                return instance;
            }
        }

        public GameConfig Config { get; private set; }

        public ModeConfig ModeConfig { get; private set; }

        public void LoadGameModeConfig(GameMode gameMode)
        {
            ModeConfig modeConfig;
            // Modes are keyed by the enum's name, the text of gameMode.ToString().
            ModeConfig = Config.Modes.TryGetValue(gameMode.ToString(), out modeConfig) ? modeConfig : null;
        }
    }
}
