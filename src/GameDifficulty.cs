/// <summary>
/// Names three difficulty levels; Easy is 0, Normal 1, Hard 2.
/// </summary>
public enum GameDifficulty
{
    Easy,
    Normal,
    Hard
}
