using ParkingGame.Levels;

namespace ValvitixGhost
{
    /// <summary>
    /// Makes its level a ghost level: GhostManager loads the drive recorded for the level and the
    /// player follows it, unless recordGhostData is set, when the run records a ghost instead of
    /// following one and no ghost is loaded.
    /// </summary>
    public class GhostLevelElement : LevelElement
    {
        public bool recordGhostData;
    }
}
