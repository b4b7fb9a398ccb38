namespace ParkingGame.Levels
{
    public static class LevelLoader
    {
        /// <summary>
        /// Plays the loading animation of the scene's AnimationManager, if it has one (the comic
        /// when one is registered, else the fade), then loads the scene that plays the level
        /// chosen in GameSettings.
        /// </summary>
        public static void LoadLevel(string sceneName)
        {
            if (AnimationManager.Instance != null)
            {
                AnimationManager.Instance.PlayAnimation();
            }
            UnitySceneManager.LoadScene(sceneName);
        }
    }
}
