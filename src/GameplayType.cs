/// <summary>
/// Two kinds of play, Parking and Towing, valued 0 and 1.
/// </summary>
public enum GameplayType
{
    Parking,
    Towing
}
