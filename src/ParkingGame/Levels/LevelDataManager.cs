/*
 * Reads the LevelData text asset from Resources once, on first use of Instance, as a JSON object
 * that maps each mode's name to its ordered list of level names. GetLevelList looks a mode up by
 * its enum name. For a mode the data lacks, it returns an empty array rather than null.
 */
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace ParkingGame.Levels
{
    /// <summary>
    /// The level lists of the game modes, from Resources/LevelData.
    /// </summary>
    public class LevelDataManager
    {
        static LevelDataManager instance;

        readonly Dictionary<string, string[]> levels;

        LevelDataManager()
        {
            TextAsset data = Resources.Load<TextAsset>("LevelData");
            levels = JsonSerializer.Deserialize<Dictionary<string, string[]>>(data.text);
        }

        public static LevelDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new LevelDataManager();
                }
                return instance;
            }
        }

        public string[] GetLevelList(GameMode gameMode)
        {
            string[] list;
            return levels.TryGetValue(gameMode.ToString(), out list) ? list : new string[0];
        }
    }
}
