namespace ParkingGame.Levels
{
    public static class LevelLoader
    {
        /// <summary>
        /// Loads the scene that plays the level chosen in GameSettings.
        /// </summary>
        public static void LoadLevel(string sceneName)
        {
            UnitySceneManager.LoadScene(sceneName);
        }
    }
}
