using System;
using System.Text.Json;
using ParkingGame.GameConfiguration;
using ParkingGame.Gameplay;
using Settings;
using UnityEngine;

namespace ValvitixGhost
{
    /// <summary>
    /// Loads the level's ghost when the level has loaded, if the level has a GhostLevelElement that
    /// does not record: the ghost car (made once from the prefab at ghostCarPath) plays the drive
    /// recorded for the level, GhostDrives/&lt;level name&gt; in Resources, from its start; then
    /// GhostLoaded is raised.
    /// </summary>
    public class GhostManager : MonoBehaviour
    {
        public static GhostManager Instance { get; private set; }

        public event Action GhostLoaded;

        public string ghostCarPath = "Ghosts/GhostCar";
        public GhostPlayer ghostCar;

        void Awake()
        {
            Instance = this;
            GameManager.Instance.LevelLoaded += HandleLevelLoaded;
        }

        void OnDestroy()
        {
            if (GameManager.Instance != null)
            {
                GameManager.Instance.LevelLoaded -= HandleLevelLoaded;
            }
        }

        void HandleLevelLoaded()
        {
            var ghostLevelElement = FindObjectOfType<GhostLevelElement>();
            if (ghostLevelElement == null || ghostLevelElement.recordGhostData)
            {
                return;
            }
            if (ghostCar == null)
            {
                ghostCar = ((GameObject)Instantiate(Resources.Load(ghostCarPath))).GetComponent<GhostPlayer>();
            }
            TextAsset drive = Resources.Load<TextAsset>("GhostDrives/" + GameSettings.Instance.levelSettings.LevelName);
            ghostCar.Play(JsonSerializer.Deserialize<GhostPlayer.Frame[]>(drive.text, GameConfigDataManager.JsonOptions));
            if (GhostLoaded != null)
            {
                GhostLoaded();
            }
        }
    }
}
