/*
 * An object the player fills by tapping.
 */
public interface ITapObject
{
    void CountTap();
}
