namespace ParkingGame.Scoring
{
    /// <summary>
    /// One level's saved result: its state, stars, best score and best time; a level never saved
    /// has all of them zero.
    /// </summary>
    public class LevelScoreData
    {
        public missionButtonState LevelState;
        public int StarCount;
        public int ScoreBest;
        public float TimeBest;
    }
}
