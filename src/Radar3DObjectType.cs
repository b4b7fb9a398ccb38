/// <summary>
/// What an object shown on the radar is.
/// </summary>
public enum Radar3DObjectType
{
    TARGET
}
