namespace ParkingGame.GameConfiguration
{
    /// <summary>
    /// Parameters a game mode's config may set for the whole mode.
    /// </summary>
    public enum SimpleConfigurationParameters
    {
        LevelUnlockInterval
    }
}
