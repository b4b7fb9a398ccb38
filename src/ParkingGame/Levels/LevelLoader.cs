namespace ParkingGame.Levels
{
    public static class LevelLoader
    {
        /// <summary>
        /// Loads the scene that plays the level chosen in GameSettings; that scene's GameManager
        /// plays the loading animation as it loads the level.
        /// </summary>
        public static void LoadLevel(string sceneName)
        {
            UnitySceneManager.LoadScene(sceneName);
        }
    }
}
