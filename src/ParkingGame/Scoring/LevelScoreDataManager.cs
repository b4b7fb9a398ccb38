/*
 * Stores each level's result as JSON text in the remote prefs, one entry per level, mode,
 * difficulty and vehicle. It reads a whole mode back in the order of its level list. The
 * constructor runs only when Instance finds no instance, so it subscribes to
 * RemotePrefsAgent.Loaded once. ScoreReloadHandler is then raised each time the prefs load.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using ParkingGame.GameConfiguration;
using ParkingGame.Levels;
using PluginAgents;

namespace ParkingGame.Scoring
{
    /// <summary>
    /// The levels' results, kept as JSON in the remote prefs under
    /// "&lt;level&gt;score&lt;mode&gt;&lt;difficulty&gt;&lt;vehicle&gt;". ScoreReloadHandler is raised when the
    /// remote prefs have loaded, since the saved results may have changed.
    /// </summary>
    public class LevelScoreDataManager
    {
        static LevelScoreDataManager instance;

        LevelScoreDataManager()
        {
            RemotePrefsAgent.Loaded += OnScoreReload;
        }

        public static LevelScoreDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LevelScoreDataManager();
                }
                return instance;
            }
        }

        public event Action ScoreReloadHandler;

        /// <summary>One result for each level of the mode's list, in the list's order.</summary>
        public List<LevelScoreData> LoadModeScores(GameMode mode, GameDifficulty difficulty, VehicleType vehicle)
        {
            List<LevelScoreData> scores = new List<LevelScoreData>();
            foreach (string level in LevelDataManager.Instance.GetLevelList(mode))
            {
                string saved = RemotePrefsAgent.GetString(Key(level, mode, difficulty, vehicle), string.Empty);
                // An empty string means nothing was saved under that key, so the level gets a new
                // result with every value zero.
                scores.Add(saved.Length == 0 ? new LevelScoreData() : JsonSerializer.Deserialize<LevelScoreData>(saved, GameConfigDataManager.JsonOptions));
            }
            return scores;
        }

        public void SaveLevelScore(string level, GameMode mode, GameDifficulty difficulty, VehicleType vehicle, LevelScoreData score)
        {
            RemotePrefsAgent.SetString(Key(level, mode, difficulty, vehicle), JsonSerializer.Serialize(score, GameConfigDataManager.JsonOptions));
            RemotePrefsAgent.Save();
        }

        static string Key(string level, GameMode mode, GameDifficulty difficulty, VehicleType vehicle)
        {
            // The enums contribute their names, and the parts are joined with no separator. For
            // example, level "A" with mode, difficulty and vehicle named M, D and V gives
            // "AscoreMDV".
            return level + "score" + mode + difficulty + vehicle;
        }

        void OnScoreReload()
        {
            if (ScoreReloadHandler != null)
            {
                ScoreReloadHandler();
            }
        }
    }
}
