/*
 * The parameters the game reads from the remote config.
 */
public enum RemoteParamName
{
    None,
    FORCE_FREEROAM_UNLOCK,
    VEHICLE_COUNT_TO_UNLOCK_FREEROAM
}
