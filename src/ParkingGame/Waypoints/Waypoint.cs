using ParkingGame.Gameplay;
using ParkingGame.Levels;
using UnityEngine;

namespace ParkingGame.Waypoints
{
    /// <summary>
    /// A point of the level's route. A vehicle collider entering its trigger visits it; the
    /// WaypointManager then makes the next unvisited one active.
    /// </summary>
    public class Waypoint : LevelElement
    {
        public bool IsVisited { get; set; }

        protected int vehicleLayer;

        /// <summary>
        /// Resources path of the prefab that shows the waypoint on the ground.
        /// </summary>
        protected string waypointVisualPath = "Waypoints/WaypointVisual";

        protected WaypointVisual waypointVisualInstance;

        protected override void Awake()
        {
            base.Awake();
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
        }

        /// <summary>
        /// The visual is sized to the vehicle, so it is set up once the vehicle has loaded.
        /// </summary>
        protected virtual void Start()
        {
            if (GameManager.Instance == null || GameManager.Instance.Vehicle != null)
            {
                SetupVisual();
            }
            else
            {
                GameManager.Instance.VehicleLoaded += HandleVehicleLoadedForVisual;
            }
            WaypointManager.Instance.AddWaypoint(this);
        }

        void HandleVehicleLoadedForVisual()
        {
            GameManager.Instance.VehicleLoaded -= HandleVehicleLoadedForVisual;
            SetupVisual();
            GameManager.Instance.LevelLoaded += HandleLevelLoadedForState;
        }

        /// <summary>
        /// Subscribed on VehicleLoaded, so it runs after the checkpoints' own LevelLoaded handlers
        /// have found their placement.
        /// </summary>
        void HandleLevelLoadedForState()
        {
            GameManager.Instance.LevelLoaded -= HandleLevelLoadedForState;
            WaypointManager.Instance.WaypointStateChanged(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (GameManager.Instance != null)
            {
                GameManager.Instance.VehicleLoaded -= HandleVehicleLoadedForVisual;
                GameManager.Instance.LevelLoaded -= HandleLevelLoadedForState;
            }
            WaypointManager.Instance.RemoveWaypoint(this);
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();
            IsVisited = false;
            WaypointManager.Instance.WaypointStateChanged(this);
        }

        public virtual void VisitWaypoint()
        {
            IsVisited = true;
            WaypointManager.Instance.WaypointStateChanged(this);
        }

        public virtual void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.layer == vehicleLayer && !IsVisited)
            {
                VisitWaypoint();
            }
        }

        protected virtual void SetupVisual()
        {
            GameObject loadedObject = Resources.Load(waypointVisualPath) as GameObject;
            if (loadedObject != null)
            {
                waypointVisualInstance = Instantiate(loadedObject, transform).GetComponent<WaypointVisual>();
            }
        }

        /// <summary>
        /// Shows the waypoint with that visibility; 0 hides it.
        /// </summary>
        public virtual void SetActive(float visibility)
        {
            if (waypointVisualInstance != null)
            {
                waypointVisualInstance.Enabled = visibility > 0;
                waypointVisualInstance.Visibility = visibility;
            }
        }
    }
}
