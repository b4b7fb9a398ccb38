/*
 * Holds the player's current level choices, plus a copy of the choices as loaded, in a lazily
 * created GameSettings singleton. LevelSettings stores game mode, difficulty, vehicle type,
 * gameplay type and level and scenery names, and its setters raise change events. Setting the mode
 * also loads that mode's config through GameConfigDataManager. Scenery name and vehicle type are
 * resolved against the loaded mode config, first per level and then per mode, before falling back
 * to the stored value.
 */
using ParkingGame;
using ParkingGame.GameConfiguration;
using System;
using UnityEngine;
using Settings;

namespace Settings
{
    [Serializable]
    public class GameSettings
    {
        #region Settings fields

        public LevelSettings levelSettings;
        public int CurrentHint { get; set; }
        public DateTime LastActive { get; set; }
        
        /// <summary>
        /// Settings as loaded; ResetLevelSettingsToLoaded copies them back into levelSettings.
        /// </summary>
        public LevelSettings loadedLevelSettings;

        #endregion Settings fields

        #region Singleton

        static GameSettings instance;

        /// <summary>
        /// Private, so instances come only from Instance; both LevelSettings objects created here
        /// load a mode config in their constructors.
        /// </summary>
        GameSettings()
        {
            levelSettings = new LevelSettings();
            loadedLevelSettings = new LevelSettings();
        }

        public static GameSettings Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameSettings();
                }
                return instance;
            }
        }

        #endregion Singleton

        public void ResetLevelSettingsToLoaded()
        {
            // Copies through the setters, so change events fire and the mode config is reloaded.
            // VehicleType is read through its getter, so it may come from the mode config rather
            // than the stored field.
            levelSettings.GameMode = loadedLevelSettings.GameMode;
            levelSettings.GameDifficulty = loadedLevelSettings.GameDifficulty;
            levelSettings.LevelName = loadedLevelSettings.LevelName;
            levelSettings.VehicleType = loadedLevelSettings.VehicleType;
        }
    }

    [Serializable]
    public class LevelSettings
    {
        #region Fields

        GameplayType gameplayType;
        GameMode gameMode;
        GameDifficulty gameDifficulty;
        VehicleType vehicleType;

        string levelName = "level01";
        string sceneryName = string.Empty;

        #endregion Fields

        #region Constructors

        public LevelSettings()
        {
            gameDifficulty = GameDifficulty.Normal;

            // Enum fields start at 0; if 0 is not a defined member, the first value from
            // Enum.GetValues is used instead.
            if (!Enum.IsDefined(typeof(VehicleType), vehicleType))
            {
                vehicleType = GetFirstDefinedEnum<VehicleType>();
            }

            if (!Enum.IsDefined(typeof(GameMode), gameMode))
            {
                gameMode = GetFirstDefinedEnum<GameMode>();
            }

            // Loads the config for the starting mode so the resolving getters have data.
            GameConfigDataManager.Instance.LoadGameModeConfig(gameMode);
        }

        /// <summary>
        /// Copies the raw fields only; it raises no events, loads no config and leaves gameplayType
        /// at its default.
        /// </summary>
        public LevelSettings(LevelSettings levelSettings)
        {
            levelName = levelSettings.levelName;
            sceneryName = levelSettings.sceneryName;
            vehicleType = levelSettings.vehicleType;
            gameMode = levelSettings.gameMode;
            gameDifficulty = levelSettings.gameDifficulty;
        }

        #endregion Constructors

        #region Actions

        public event Action<GameplayType> GameplayTypeChanged;

        public event Action<GameMode> GameModeChanged;

        public event Action<VehicleType> VehicleTypeChanged;

        public event Action<GameDifficulty> GameDifficultyChanged;

        #endregion Actions

        #region Getters and setter

        public GameplayType GameplayType
        {
            get { return gameplayType; }
            set
            {
                gameplayType = value;
                OnGameplayTypeChanged(gameplayType);
            }
        }

        public string LevelName
        {
            get { return levelName; }
            set
            {
                levelName = value;
                OnSettingChanged();
            }
        }

        public string SceneryName
        {
            get { return GetSceneryName(); }
            set
            {
                sceneryName = value;
                OnSettingChanged();
            }
        }

        public GameMode GameMode
        {
            get { return gameMode; }
            set
            {
                gameMode = value;
                // The new mode's config is loaded before the event fires, so listeners already see
                // it.
                GameConfigDataManager.Instance.LoadGameModeConfig(gameMode);
                OnGameModeChanged(value);
                OnSettingChanged();
            }
        }

        public VehicleType VehicleType
        {
            get { return GetVehicleType(); }
            set
            {
                vehicleType = value;
                OnVehicleTypeChanged(value);
                OnSettingChanged();
            }
        }

        public GameDifficulty GameDifficulty
        {
            get { return gameDifficulty; }
            set
            {
                gameDifficulty = value;
                OnGameDifficultyChanged(value);
                OnSettingChanged();
            }
        }

        #endregion Getters and setter

        #region Methods

        /// <summary>
        /// Precedence is a non-empty scenery name for this level in the mode config, then the
        /// mode's own non-empty scenery name, then the stored field. The level lookup uses
        /// LevelName as the key.
        /// </summary>
        string GetSceneryName()
        {
            var modeConfig = GameConfigDataManager.Instance.ModeConfig;
            if (modeConfig != null)
            {
                ModeLevelConfig levelConfig;
                if (modeConfig.LevelsConfig != null &&
                    modeConfig.LevelsConfig.TryGetValue(LevelName, out levelConfig) &&
                    !string.IsNullOrEmpty(levelConfig.SceneryName))
                {
                    return levelConfig.SceneryName;
                }
                else if (!string.IsNullOrEmpty(modeConfig.SceneryName))
                {
                    return modeConfig.SceneryName;
                }
            }
            return sceneryName;
        }

        /// <summary>
        /// Same precedence as GetSceneryName, with a value counting only if it is a defined
        /// VehicleType member.
        /// </summary>
        VehicleType GetVehicleType()
        {
            var modeConfig = GameConfigDataManager.Instance.ModeConfig;
            if (modeConfig != null)
            {
                ModeLevelConfig levelConfig;
                if (modeConfig.LevelsConfig != null &&
                    modeConfig.LevelsConfig.TryGetValue(LevelName, out levelConfig) &&
                    Enum.IsDefined(typeof(VehicleType), levelConfig.VehicleType))
                {
                    return levelConfig.VehicleType;
                }
                else if (Enum.IsDefined(typeof(VehicleType), modeConfig.VehicleType))
                {
                    return modeConfig.VehicleType;
                }
            }
            return vehicleType;
        }

        T GetFirstDefinedEnum<T>()
                    where T : struct
        {
            // Throws for non-enum types; for an enum with no members, returns default, that is 0.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException("T must be an enumerated type");
            }
            Array values = Enum.GetValues(typeof(T));
            if (values.Length > 0)
            {
                return (T)values.GetValue(0);
            }
            return new T();
        }

        public bool IsModeSandbox()
        {
            // True when GameMode has a member named Sandbox and the current mode's numeric value
            // is at or above it, so every mode declared with a higher value also counts.
            return Enum.IsDefined(typeof(GameMode), "Sandbox") && GameMode >= (GameMode)Enum.Parse(typeof(GameMode), "Sandbox");
        }

        /// <summary>
        /// Each of these raises its event only when a handler is attached.
        /// </summary>
        void OnGameplayTypeChanged(GameplayType gameType)
        {
            if (GameplayTypeChanged != null)
            {
                GameplayTypeChanged(gameType);
            }
        }

        void OnGameModeChanged(GameMode gameMode)
        {
            if (GameModeChanged != null)
            {
                GameModeChanged(gameMode);
            }
        }

        void OnVehicleTypeChanged(VehicleType vehicleType)
        {
            if (VehicleTypeChanged != null)
            {
                VehicleTypeChanged(vehicleType);
            }
        }

        void OnGameDifficultyChanged(GameDifficulty gameDifficulty)
        {
            if (GameDifficultyChanged != null)
            {
                GameDifficultyChanged(gameDifficulty);
            }
        }

        void OnSettingChanged()
        {
        }

        #endregion Methods
    }
}
