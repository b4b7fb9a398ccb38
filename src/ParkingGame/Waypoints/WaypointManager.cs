using System.Collections.Generic;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// The level's waypoints in the order they joined. The first one not visited is active and
    /// shown; the others are hidden.
    /// </summary>
    public class WaypointManager
    {
        static WaypointManager instance;

        readonly List<Waypoint> waypoints = new List<Waypoint>();

        public static WaypointManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new WaypointManager();
                }
                return instance;
            }
        }

        public Waypoint ActiveWaypoint { get; private set; }

        public bool VisitedAll
        {
            get { return waypoints.TrueForAll(waypoint => waypoint.IsVisited); }
        }

        public void AddWaypoint(Waypoint waypoint)
        {
            waypoints.Add(waypoint);
            WaypointStateChanged(waypoint);
        }

        public void RemoveWaypoint(Waypoint waypoint)
        {
            waypoints.Remove(waypoint);
            WaypointStateChanged(waypoint);
        }

        /// <summary>
        /// Works out the active waypoint again after one was visited or unvisited.
        /// </summary>
        public void WaypointStateChanged(Waypoint waypoint)
        {
            ActiveWaypoint = waypoints.Find(w => !w.IsVisited);
            foreach (Waypoint w in waypoints)
            {
                w.SetActive(w == ActiveWaypoint ? 1 : 0);
            }
        }
    }
}
